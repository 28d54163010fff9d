#region Using directives

using System;

#endregion

namespace Rebex.Net
{
	/// <summary>
	/// Represents an aborting communication exception.
	/// </summary>
	internal class FtpAbortException : FtpException
	{
		/// <summary>
		/// Creates a new <see cref="FtpAbortException"/>.
		/// </summary>
		public FtpAbortException()
			: base(Messages.GetString(typeof(FtpStrings), "OperationAborted"), FtpExceptionStatus.OperationAborted)
		{
		}

		/// <summary>
		/// Creates a new <see cref="FtpAbortException"/> with the specified inner exception.
		/// </summary>
		/// <param name="innerException">Exception that is a cause of the current exception.</param>
		public FtpAbortException(Exception innerException)
			: base(Messages.GetString(typeof(FtpStrings), "OperationAborted"), innerException, FtpExceptionStatus.OperationAborted)
		{
		}
	}
}
