using System;
using System.Net.Sockets;

namespace Rebex.Net
{
	/// <summary>
	/// Specifies the status of @Rebex.Net.ProxySocketException.
	/// </summary>
	/// <exclude/>
	public enum ProxySocketExceptionStatus
	{
		/// <summary>
		/// Unclassifiable error.
		/// </summary>
		UnclassifiableError,

		/// <summary>
		/// Socket internal error.
		/// </summary>
		SocketError,

		/// <summary>
		/// Socket is not connected.
		/// </summary>
		NotConnected,

		/// <summary>
		/// Resolving name remotely failed.
		/// </summary>
		ProxyNameResolutionFailure,

		/// <summary>
		/// Connection failed or refused.
		/// </summary>
		ConnectFailure,

		/// <summary>
		/// Resolving name locally failed.
		/// </summary>
		NameResolutionFailure,

		/// <summary>
		/// @Rebex.Net.ProxySocket reached an end of a stream.
		/// </summary>
		EndOfStream,

		/// <summary>
		/// Server violated computing protocol.
		/// </summary>
		ServerProtocolViolation,

		/// <summary>
		/// Operation was not successful.
		/// </summary>
		ProtocolError,

		/// <summary>
		/// Connection was closed.
		/// </summary>
		ConnectionClosed
	};

	/// <summary>
	/// Exception thrown generally by <see cref="ProxySocket"/>.
	/// </summary>
	public class ProxySocketException : Exception
	{
		/// <summary>
		/// This stays 0 unless the exception was built from a SocketException.
		/// </summary>
		private int _errorCode = 0;
		private ProxySocketExceptionStatus _status = ProxySocketExceptionStatus.UnclassifiableError;

		/// <summary>
		/// This is the Winsock code for "socket is not connected".
		/// </summary>
		const int WSAENOTCONN = 10057;

		/// <summary>
		/// Initializes a new instance of the <see cref="ProxySocketException"/> class with a specified <see cref="SocketException"/>.
		/// </summary>
		/// <param name="e"><see cref="SocketException"/> to reuse.</param>
		public ProxySocketException(SocketException e)
			: base(GetSocketExceptionMessage(e), e)
		{
			_errorCode = e.ErrorCode;

			// Only the not-connected code gets its own status. Every other socket code maps to
			// SocketError.
			if (e.ErrorCode == WSAENOTCONN)
			{
				_status = ProxySocketExceptionStatus.NotConnected;
			}
			else
			{
				_status = ProxySocketExceptionStatus.SocketError;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProxySocketException"/> class with a specified error message and status.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="status">Status.</param>
		public ProxySocketException(string message, ProxySocketExceptionStatus status) : base(message)
		{
			_status = status;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProxySocketException"/> class with a specified error message, status and exception.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="status">Status.</param>
		/// <param name="innerException">Exception.</param>
		public ProxySocketException(string message, ProxySocketExceptionStatus status, Exception innerException)
			: base(message, innerException)
		{
			_status = status;
		}

		/// <summary>
		/// Static because it runs in the base constructor call, before the instance exists.
		/// </summary>
		private static string GetSocketExceptionMessage(SocketException e)
		{
			if (e.ErrorCode == WSAENOTCONN)
			{
				return Messages.GetString(typeof(ProxySocketStrings), "NotConnected");
			}
			else
			{
				// For example, ErrorCode 10054 gives "Socket error 10054: " followed by the
				// socket's own message.
				return String.Format("Socket error {0}: {1}", e.ErrorCode, e.Message);
			}
		}

		/// <summary>
		/// Gets a numeric value associated with this exception.
		/// </summary>
		public int ErrorCode
		{
			get
			{
				return _errorCode;
			}
		}

		/// <summary>
		/// Gets an enumerated value that represents the status of a socket exception.
		/// </summary>
		public ProxySocketExceptionStatus Status
		{
			get
			{
				return _status;
			}
		}
	}
}
