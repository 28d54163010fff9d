namespace Rebex.Net
{
	/// <summary>
	/// Specifies the status of an <see cref="FtpException"/>.
	/// </summary>
	public enum FtpExceptionStatus
	{
		/// <summary>
		/// Unclassifiable error.
		/// </summary>
		UnclassifiableError,

		/// <summary>
		/// The server replied with an error code.
		/// </summary>
		ProtocolError,

		/// <summary>
		/// The server's reply could not be understood.
		/// </summary>
		ServerProtocolViolation,

		/// <summary>
		/// The connection could not be made.
		/// </summary>
		ConnectFailure,

		/// <summary>
		/// The connection was closed.
		/// </summary>
		ConnectionClosed,

		/// <summary>
		/// The host name could not be resolved.
		/// </summary>
		NameResolutionFailure,

		/// <summary>
		/// The proxy name could not be resolved.
		/// </summary>
		ProxyNameResolutionFailure,

		/// <summary>
		/// Another operation is pending.
		/// </summary>
		Pending,

		/// <summary>
		/// Receiving failed.
		/// </summary>
		ReceiveFailure,

		/// <summary>
		/// Sending failed.
		/// </summary>
		SendFailure,

		/// <summary>
		/// A socket error occured.
		/// </summary>
		SocketError,

		/// <summary>
		/// The timeout elapsed.
		/// </summary>
		Timeout,

		/// <summary>
		/// The operation was aborted.
		/// </summary>
		OperationAborted,

		/// <summary>
		/// An asynchronous call failed.
		/// </summary>
		AsyncError
	}
}
