#region Using directives

using System;

#endregion

namespace Rebex.Net
{
	/// <summary>
	/// Provides information about the FTP command sent to an FTP server.
	/// </summary>
	/// <seealso cref="Ftp.CommandSent" />
	public class FtpCommandSentEventArgs : EventArgs
	{
		/// <summary>
		/// Holds the command text exactly as passed in; the constructor does not check it, so null
		/// is accepted and returned as is.
		/// </summary>
		private string _command;

		/// <summary>
		/// Creates a new <see cref="FtpCommandSentEventArgs" /> with the specified command string.
		/// </summary>
		/// <param name="command">Command sent to the server.</param>
		public FtpCommandSentEventArgs(string command)
		{
			_command = command;
		}

		/// <summary>
		/// Command sent to the server.
		/// </summary>
		public string Command
		{
			get { return _command; }
		}
	}
}
