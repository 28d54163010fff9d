/*
 * Holds the English texts of the library's error messages as static readonly fields, grouped by
 * the code that raises them: the Ftp class, the FTP streams and the web request. The stream code
 * shown fetches them through Messages.GetString with typeof(FtpStrings) and the field name as a
 * string, such as "Timeout", so a field's name has to stay in step with those literals. Entries
 * with {0} or {1} are composite format strings whose arguments come from the caller.
 */
namespace Rebex.Net
{
	/// <summary>
	/// Base strings used by Ftp class.
	/// </summary>
	class FtpStrings
	{
		// Ftp
		public static readonly string ArgumentNullProxy = "Cannot set null proxy.";
		/// <summary>
		/// {0} is the file name.
		/// </summary>
		public static readonly string ArgumentItemAlreadyInList = "FtpList already contains file '{0}'.";
		public static readonly string ArgumentFileNotInList = "FtpList does not contain file '{0}'.";
		public static readonly string ArgumentItemNotInList = "FtpList does not contain the item.";
		public static readonly string ArgumentIllegalMask = "Illegal characters in mask.";

		public static readonly string ReplyTooLong = "FTP response is too long.";
		public static readonly string InvalidResponse = "Invalid FTP response.";
		public static readonly string InvalidResponseCode = "Invalid FTP code.";
		public static readonly string CannotDispose =  "Unable to dispose Ftp object while operation is pending.";
		/// <summary>
		/// Raised with FtpExceptionStatus.Timeout by FtpStream.CheckTimeout, by WaitForTransfer and
		/// by FtpUploadStream.Close when their tick-count limit passes.
		/// </summary>
		public static readonly string Timeout = "Timeout exceeded.";
		public static readonly string AbortTimeout = "Abort timeout exceeded.";
		public static readonly string OperationAborted = "The operation was aborted.";
		public static readonly string InvalidTransferType = "Invalid transfer type.";
		public static readonly string InvalidItemType = "Invalid item type.";

		public static readonly string InvalidProxyType = "Invalid proxy type.";
		public static readonly string DemoExpired = "Trial version of Rebex FTP for .NET has expired. Please consider registering at http://www.vendor.example/.";
		
		public static readonly string NotConnected = "Not connected.";
		public static readonly string AlreadyConnected = "Already connected.";
		/// <summary>
		/// {0} is the current state and {1} the requested one.
		/// </summary>
		public static readonly string InvalidStateChange = "Cannot change state from '{0}' to '{1}'.";
		public static readonly string InvalidState = "Unable to perform operation in current state '{0}'.";
		public static readonly string OperationPending = "Another operation is pending.";
		public static readonly string NotLocked = "Ftp object is not locked.";
		/// <summary>
		/// Same text as InvalidTransferType, but looked up under its own name.
		/// </summary>
		public static readonly string InvalidTransfer = "Invalid transfer type.";
		
		/// <summary>
		/// {0} names the command whose reply could not be parsed.
		/// </summary>
		public static readonly string CannotParse = "Unable to parse server response to {0} command.";
		public static readonly string UnclassifiableError = "Unclassifiable FTP error.";
		public static readonly string ConnectionClosed = "The server has closed the connection.";
		public static readonly string ReceiveFailure = "Error while receiving response from the server.";
		public static readonly string SendFailure = "Error while sending request to the server.";
		public static readonly string TransferFailure = "Error while transferring data.";

		// FtpStream
		public static readonly string StreamSeekNotSupported = "This stream does not support seek operations.";
		/// <summary>
		/// Thrown by the base FtpStream Read and ReadInternal; FtpUploadStream overrides
		/// ReadInternal to hand out the data waiting to be uploaded.
		/// </summary>
		public static readonly string StreamReadNotSupported = "This stream does not support reading.";
		public static readonly string StreamWriteNotSupported = "This stream does not support writing.";
		/// <summary>
		/// FtpUploadStream.Write throws this as InvalidOperationException once Close has set the
		/// closed flag.
		/// </summary>
		public static readonly string StreamClosed = "Stream is closed.";

		// FtpWebRequest
		public static readonly string WebRequestNotSupported = "FtpWebRequest does not support {0}.";
		public static readonly string WebRequestInvalidMethod = "Unsupported verb-type.";
		public static readonly string WebRequestInvalidVerbForUpload = "Cannot send data with this verb-type.";
		public static readonly string WebRequestOperationPending = "Cannot set the property while operation is pending.";
	}
}
