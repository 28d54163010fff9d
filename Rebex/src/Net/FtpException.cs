#region Using directives

using System;
using System.Net;

#endregion

namespace Rebex.Net
{
	/// <summary>
	/// Represents an FTP communication exception.
	/// </summary>
	public class FtpException : InvalidOperationException
	{
		private FtpResponse _response;
		private FtpExceptionStatus _status;
		private long _transfered;

		/// <summary>
		/// Creates a new <see cref="FtpException" />.
		/// </summary>
		public FtpException()
			: this(Messages.GetString(typeof(FtpStrings), "UnclassifiableError"), null, FtpExceptionStatus.UnclassifiableError)
		{
		}

		/// <summary>
		/// The copy keeps status and response but resets Transfered to 0.
		/// </summary>
		internal FtpException(FtpException e)
			: base(e.Message, e.InnerException)
		{
			_status = e.Status;
			_response = e.Response;
			_transfered = 0;
		}

		/// <summary>
		/// Creates a new <see cref="FtpException"/> with details from the <paramref name="response" />.
		/// </summary>
		public FtpException(FtpResponse response)
			: base(response != null
				? response.Description.Trim(' ', '.') + " (" + response.Code + ")."
				: Messages.GetString(typeof(FtpStrings), "UnclassifiableError"))
		{
			if (response != null)
			{
				_response = response;
				_status = FtpExceptionStatus.ProtocolError;
			}
			else
			{
				_status = FtpExceptionStatus.UnclassifiableError;
			}
		}

		/// <summary>
		/// Creates a new <see cref="FtpException"/> with a specified error <paramref name="message"/>.
		/// </summary>
		/// <param name="message">A message that describes the current exception.</param>
		public FtpException(string message)
			: this(message, null, FtpExceptionStatus.UnclassifiableError)
		{
		}

		internal FtpException(FtpException e, long transfered)
			: base(e.Message, e.InnerException)
		{
			_status = e.Status;
			_response = e.Response;
			_transfered = transfered;
		}

		/// <summary>
		/// Creates a new <see cref="FtpException"/> with a specified error <paramref name="message"/> and <paramref name="status"/>.
		/// </summary>
		/// <param name="message">A message that describes the current exception.</param>
		/// <param name="status">Exception status.</param>
		public FtpException(string message, FtpExceptionStatus status)
			: this(message, null, status)
		{
		}

		/// <summary>
		/// Creates a new <see cref="FtpException"/> with a specified error <paramref name="message"/> and <paramref name="innerException"/>.
		/// </summary>
		/// <param name="message">A message that describes the current exception.</param>
		/// <param name="innerException">Exception that is a cause of the current exception.</param>
		public FtpException(string message, Exception innerException)
			: this(message, innerException, FtpExceptionStatus.UnclassifiableError)
		{
		}

		/// <summary>
		/// Creates a new <see cref="FtpException" /> with a specified error <paramref name="message" /> and inner exception.
		/// </summary>
		/// <param name="message">A message that describes the current exception.</param>
		/// <param name="innerException">Exception that is a cause of the current exception.</param>
		/// <param name="status">Exception status.</param>
		public FtpException(string message, Exception innerException, FtpExceptionStatus status)
			: base(message, innerException)
		{
			// ProtocolError passed here without a response becomes UnclassifiableError.
			if (status == FtpExceptionStatus.ProtocolError)
			{
				// if protocol error is specified here, use UnclassifiableError
				_status = FtpExceptionStatus.UnclassifiableError;
			}
			else
			{
				_status = status;
			}
		}

		/// <summary>
		/// Statuses with no web equivalent, such as OperationAborted, map to RequestCanceled. For
		/// AsyncError the inner exception becomes the cause, not this exception.
		/// </summary>
		internal WebException ToWebException()
		{
			WebExceptionStatus webStatus;

			switch (_status)
			{
				case FtpExceptionStatus.ConnectFailure:
					webStatus = WebExceptionStatus.ConnectFailure;
					break;
				case FtpExceptionStatus.ConnectionClosed:
					webStatus = WebExceptionStatus.ConnectionClosed;
					break;
				case FtpExceptionStatus.NameResolutionFailure:
					webStatus = WebExceptionStatus.NameResolutionFailure;
					break;
				case FtpExceptionStatus.Pending:
					webStatus = WebExceptionStatus.Pending;
					break;
				case FtpExceptionStatus.ProtocolError:
					webStatus = WebExceptionStatus.ProtocolError;
					break;
				case FtpExceptionStatus.ProxyNameResolutionFailure:
					webStatus = WebExceptionStatus.ProxyNameResolutionFailure;
					break;
				case FtpExceptionStatus.ReceiveFailure:
					webStatus = WebExceptionStatus.ReceiveFailure;
					break;
				case FtpExceptionStatus.SendFailure:
					webStatus = WebExceptionStatus.SendFailure;
					break;
				case FtpExceptionStatus.ServerProtocolViolation:
					webStatus = WebExceptionStatus.ServerProtocolViolation;
					break;
				case FtpExceptionStatus.Timeout:
					webStatus = WebExceptionStatus.Timeout;
					break;
				default:
					webStatus = WebExceptionStatus.RequestCanceled;
					break;
			}

			return _status == FtpExceptionStatus.AsyncError
				? new WebException(Message, InnerException, webStatus, null)
				: new WebException(Message, this, webStatus, null);
		}

		/// <summary>
		/// If <see cref="FtpException" /> is an exception that is a result of an FTP session (not transfer) error, this property
		/// contains the response exactly as received from the server.
		/// </summary>
		public FtpResponse Response
		{
			get { return _response; }
		}

		/// <summary>
		/// Status of this exception.
		/// </summary>
		public FtpExceptionStatus Status
		{
			get { return _status; }
		}

		/// <summary>
		/// If <see cref="FtpException" /> is an exception that has occured during a transfer (download, upload),
		/// this property contains the length of bytes transfered before the exception hit.
		/// </summary>
		public long Transfered
		{
			get { return _transfered; }
		}
	}
}
