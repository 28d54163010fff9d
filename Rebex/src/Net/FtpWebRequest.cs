using System;
using System.Net;
using System.IO;

namespace Rebex.Net
{

	/// <summary>
	/// WebRequest for one FTP download (RETR) or upload (STOR) per call. While a call runs, _ftp is
	/// set (sync and async calls) and _asyncResult is set (async calls only). Either field being
	/// set rejects a new call.
	/// </summary>
	public class FtpWebRequest : WebRequest
	{
		#region Private class WebRequestCreator
		
		/// <summary>
		/// Factory behind the static Creator property. It returns a new request for each URI.
		/// </summary>
		private class WebRequestCreator : IWebRequestCreate
		{
			public WebRequestCreator() {}

			public WebRequest Create(Uri uri)
			{
				return new FtpWebRequest(uri);
			}
		}
		#endregion Private class WebRequestCreator

		/// <summary>
		/// Only two verbs exist. The Method setter maps the GET and PUT aliases onto them.
		/// </summary>
		private enum FtpMethod
		{
			RETR = 0,
			STOR = 1,
		}

		#region Events
		/// <summary>
		/// Occurs after command is sent to the server.
		/// </summary>
		public event FtpCommandSentEventHandler CommandSent;

		/// <summary>
		/// Occurs after response is read from the server.
		/// </summary>
		public event FtpResponseReadEventHandler ResponseRead;

		/// <summary>
		/// Occurs when the status of the Ftp changes.
		/// </summary>
		public event FtpStateChangedEventHandler StateChanged;
		
		/// <summary>
		/// Occurs after a small amount of a file has been transferred during a session with the remote host.
		/// </summary>
		public event FtpTransferProgressEventHandler TransferProgress;
		#endregion Events

		#region Private fields

		//async method in progress
		private RebexAsyncResult _asyncResult = null;

		//stream content type
		private string _contentType;

		//creator
		private static IWebRequestCreate _creator = null;

		//authentication credentials
		private NetworkCredential _credentials = null;

		//ftp client
		private Ftp _ftp = null;

		//headers collection
		private WebHeaderCollection _headers;

		//ftp method (RETR by default)
		private FtpMethod _method = FtpMethod.RETR;

		//user proxy
		private IWebProxy _proxy = new FtpProxy();
		
		//connection timeout
		private int _timeout = 60000;

		//uri for download/upload
		private Uri _uri;

		#endregion Private fields

		
		#region Construction


		/// <summary>
		/// One shared creator is built before Creator is first read.
		/// </summary>
		static FtpWebRequest()
		{
			_creator = new WebRequestCreator();
		}

		/// <summary>
		/// Internal, so requests come from Creator. Headers start empty and the URI is fixed for
		/// the request's lifetime.
		/// </summary>
		internal FtpWebRequest(Uri uri)
		{
			if (uri == null)
				throw new ArgumentNullException("uri");
				
			_headers = new WebHeaderCollection();
			_uri = uri;
		}
		#endregion Construction
		
		
		#region Methods
		/// <summary>
		/// Stop an asynchronous request to an Internet resource.
		/// </summary>
		public override void Abort()
		{
			Ftp ftp = null;
			// The client is taken and cleared under the lock so only one caller gets it. Its Abort
			// runs outside the lock so a blocked transfer does not hold the lock.
			lock(this)
			{
				// Only an async operation is aborted. A synchronous call or an idle request
				// returns with no effect.
				if(_asyncResult == null)
					return;
				if(_ftp == null)
					return;
				ftp = _ftp;
				_ftp = null;
			}
			ftp.Abort();
		}
		
		/// <summary>
		/// Begins an asynchronous request for the requested stream.
		/// </summary>
		/// <param name="callback">The method of Callback type called when an asynchronous request for a stream is available.</param>
		/// <param name="state">A user-defined state object passed to the callback method.</param>
		public override IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state)
		{
			lock(this)
			{
				// A pending async call or a live client (a sync call in progress) both reject a
				// new operation.
				if(_asyncResult != null || _ftp != null)
					throw new InvalidOperationException(Messages.GetString(typeof(FtpStrings), "OperationPending"));

				if(_method != FtpMethod.STOR)
					throw new ProtocolViolationException(Messages.GetString(typeof(FtpStrings), "WebRequestInvalidVerbForUpload"));

				// The work runs on a thread owned by the result. EndGetRequestStream collects its
				// outcome.
				_asyncResult = new RebexAsyncResult(this, "GetRequestStream", callback, state);
			}
			_asyncResult.Thread.Start();
			return _asyncResult;			
		}

		/// <summary>
		/// Begins an asynchronous request to an Internet resource.
		/// </summary>
		/// <param name="callback">The method to invoke when the asynchronous read is complete.</param>
		/// <param name="state">A user-define state object.</param>
		public override IAsyncResult BeginGetResponse (AsyncCallback callback, object state)
		{
			lock(this)
			{
				if(_asyncResult != null || _ftp != null)
					throw new InvalidOperationException(Messages.GetString(typeof(FtpStrings), "OperationPending"));

				if(_method != FtpMethod.RETR)
					throw new ProtocolViolationException(Messages.GetString(typeof(FtpStrings), "WebRequestInvalidVerbForUpload"));
				_asyncResult = new RebexAsyncResult(this, "GetResponse", callback, state);
			}
			_asyncResult.Thread.Start();
			return _asyncResult;			
		}

		/// <summary>
		/// Only _asyncResult is checked. Setters call this under their lock, so they still succeed
		/// while a synchronous call holds _ftp.
		/// </summary>
		private void CheckState()
		{
			lock (this)
			{
				if (_asyncResult == null)
					return;
				throw new InvalidOperationException(Messages.GetString(typeof(FtpStrings), "WebRequestOperationPending"));
			}
		}

		/// <summary>
		/// Expects _ftp to be already created. The order matters: connect, log in, then switch to
		/// binary before any transfer.
		/// </summary>
		private void ConnectAndLogin()
		{
			// The request timeout is applied only to synchronous calls. Async calls keep the
			// client's own timeout.
			if(_asyncResult == null)
				_ftp.Timeout = Timeout;

			// Only an FtpProxy reaches the client. Other IWebProxy values are ignored here.
			if(_proxy is FtpProxy)
				_ftp.Proxy = (FtpProxy)_proxy;

			_ftp.Connect(_uri.Host, _uri.Port);
				
			string userName;
			string password;
			// With no credentials, the login is anonymous.
			if (_credentials == null)
			{
				userName = "anonymous";
				password = "guest";
			}
			else
			{
				userName = _credentials.UserName;
				password = _credentials.Password;
			}
									
			_ftp.Login(userName, password);
			// Binary mode passes bytes unchanged, which matches the binary/octet-stream type the
			// response reports.
			_ftp.SetTransferType(FtpTransferType.Binary);
		}

		/// <summary>
		/// Ends an asynchronous request for a Stream instance that the applicatiion can use to write data.
		/// </summary>
		public override Stream EndGetRequestStream(IAsyncResult asyncResult)
		{
			RebexAsyncResult result = asyncResult as RebexAsyncResult;
			
			// Only the exact result returned by the matching Begin call is accepted.
			if (result == null || result != _asyncResult)
				throw new ArgumentException(Rebex.Messages.GetString("InvalidEndCall", "GetRequestStream"));
				
			// The outcome is either the stream or the exception raised on the worker thread.
			object o = result.Finish(this, "GetRequestStream"); 
			// State is cleared before any rethrow, so the request accepts a new call even after a
			// failure.
			lock(this)
			{	
				_asyncResult = null;
				_ftp = null;
			}
				
			Exception e = o as Exception;
			if(e != null)
			{
				// Every failure surfaces as WebException. An FtpException supplies its own
				// mapping, a WebException goes as it is; anything else is reported as
				// RequestCanceled.
				if(e is System.Threading.ThreadAbortException)
					throw new WebException(Messages.GetString(typeof(FtpStrings), "OperationAborted"), e, WebExceptionStatus.RequestCanceled, null);
				if(e is FtpException)
					throw ((FtpException)e).ToWebException();
				if(e is WebException)
					throw e;

				throw new WebException(Messages.GetString("AsyncCallException"), e, WebExceptionStatus.RequestCanceled, null);
			}

			return (FtpWebStream)o;
		}

		/// <summary>
		/// Ends an asynchronous request for a response.
		/// </summary>
		/// <param name="asyncResult">The pending request for a response.</param>
		/// <returns>Returns WebResponse. A WebResponse that contains a response to an Internet request.</returns>
		public override WebResponse EndGetResponse(IAsyncResult asyncResult)
		{
			// Same flow as EndGetRequestStream, but returns the response.
			RebexAsyncResult result = asyncResult as RebexAsyncResult;
			
			if (result == null || result != _asyncResult)
				throw new ArgumentException(Rebex.Messages.GetString("InvalidEndCall", "GetResponse"));
				
			object o = result.Finish(this, "GetResponse"); 
			lock(this)
			{	
				_asyncResult = null;
				_ftp = null;
			}
				
			Exception e = o as Exception;
			if(e != null)
			{
				if(e is System.Threading.ThreadAbortException)
					throw new WebException(Messages.GetString(typeof(FtpStrings), "OperationAborted"), e, WebExceptionStatus.RequestCanceled, null);
				if(e is FtpException)
					throw ((FtpException)e).ToWebException();
				if(e is WebException)
					throw e;

				throw new WebException(Messages.GetString("AsyncCallException"), e, WebExceptionStatus.RequestCanceled, null);
			}

			return (FtpWebResponse)o;
		}
		
		/// <summary>
		/// Gets a stream object to use to send data.
		/// </summary>
		/// <returns>A Stream object to use for sending data.</returns>
		public override Stream GetRequestStream()
		{
			// The stream stays null until the upload stream exists. The finally block uses this to
			// decide whether to dispose the client.
			Stream stream = null;
			lock(this)
			{
				if(_ftp != null)
					throw new InvalidOperationException(Messages.GetString(typeof(FtpStrings), "OperationPending"));

				if(_method != FtpMethod.STOR)
					throw new ProtocolViolationException(Messages.GetString(typeof(FtpStrings), "WebRequestInvalidVerbForUpload"));

				// The client is created and its events wired under the lock, so a concurrent call
				// already sees _ftp and fails.
				_ftp = new Ftp();
				_ftp.ResponseRead += new FtpResponseReadEventHandler(OnResponseRead);
				_ftp.CommandSent += new FtpCommandSentEventHandler(OnCommandSent);
				_ftp.TransferProgress += new FtpTransferProgressEventHandler(OnTransferProgress);
				_ftp.StateChanged += new FtpStateChangedEventHandler(OnStateChanged);
			}
			try
			{
				ConnectAndLogin();
				stream = new FtpUploadStream(_ftp, true, _uri.PathAndQuery);
				return new FtpWebStream(stream);
			}
			catch(FtpException e)
			{
				// Non-FTP errors are reported as ConnectFailure.
				throw e.ToWebException();
			}
			catch(Exception e)
			{
				throw new WebException(e.Message, e, WebExceptionStatus.ConnectFailure, null);
			}
			finally
			{
				// On failure the client is disposed and cleared. On success it stays in _ftp, so
				// later Get* calls on this request throw OperationPending.
				if(stream == null)
				{
					lock(this)
					{
						if(_ftp != null)
						{
							_ftp.Dispose();
							_ftp = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns a response to an Internet request.
		/// </summary>
		/// <returns>Returns WebRespose. A WebResponse that contains a response to an Internet request.</returns>
		public override WebResponse GetResponse()
		{
			// Same as GetRequestStream, for RETR. The response wraps the download stream together
			// with the request URI.
			Stream stream = null;
			lock (this)
			{
				if (_ftp != null)
					throw new InvalidOperationException(Messages.GetString(typeof (FtpStrings), "OperationPending"));
				if (_method != FtpMethod.RETR)
					throw new ProtocolViolationException(Messages.GetString(typeof (FtpStrings), "WebRequestInvalidVerbForUpload"));

				_ftp = new Ftp();
				_ftp.ResponseRead += new FtpResponseReadEventHandler(OnResponseRead);
				_ftp.CommandSent += new FtpCommandSentEventHandler(OnCommandSent);
				_ftp.TransferProgress += new FtpTransferProgressEventHandler(OnTransferProgress);
				_ftp.StateChanged += new FtpStateChangedEventHandler(OnStateChanged);
			}
			try
			{
				ConnectAndLogin();
				stream = new FtpDownloadStream(_ftp, true, _uri.PathAndQuery);
				return new FtpWebResponse(new FtpWebStream(stream), _uri);
			}
			catch(FtpException e)
			{
				throw e.ToWebException();
			}
			catch(Exception e)
			{
				throw new WebException(e.Message, e, WebExceptionStatus.ConnectFailure, null);
			}
			finally
			{
				if(stream == null)
				{
					lock(this)
					{
						if(_ftp != null)
						{
							_ftp.Dispose();
							_ftp = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// The event is re-raised with this request as sender, not the inner client.
		/// </summary>
		private void OnCommandSent(object sender, FtpCommandSentEventArgs e)
		{
			if (CommandSent != null)
				CommandSent(this, e);
		}

		private void OnResponseRead(object sender, FtpResponseReadEventArgs e)
		{
			if (ResponseRead != null)
				ResponseRead(this, e);
		}
		
		private void OnStateChanged(object sender, FtpStateChangedEventArgs e)
		{
			if (StateChanged != null)
				StateChanged(this, e);
		}

		private void OnTransferProgress(object sender, FtpTransferProgressEventArgs e)
		{
			
			if (TransferProgress != null)
				TransferProgress(this, e);
		}
		#endregion Methods


		#region Properties

		/// <summary>
		/// Not supported (throws an exception).
		/// </summary>
		public override long ContentLength
		{
			get
			{
				throw new NotSupportedException(Messages.GetString(typeof (FtpStrings), "WebRequestNotSupported", "ContentLength"));
			}
			set
			{
				throw new NotSupportedException(Messages.GetString(typeof (FtpStrings), "WebRequestNotSupported", "ContentLength"));
			}
		}

		/// <summary>
		/// Gets or sets the Content-type HTTP header.
		/// </summary>
		/// <value>The value of the Content-type HTTP header. The default value is null.</value>
		public override string ContentType
		{
			get { return _contentType; }
			set { _contentType = value; }
		}
		
		/// <summary>
		/// FtpWebRequest downloader Creator
		/// </summary>
		public static IWebRequestCreate Creator
		{
			get { return _creator; }
		}
		
		/// <summary>
		/// Gets or sets the authentication information for the request.
		/// </summary>
		/// <value>An ICredentials that contains the authentication credentials associated with the request. The default is null.</value>
		/// <exception cref="System.NotSupportedException">The <see cref="System.Net.ICredentials"/> is not a <see cref="System.Net.NetworkCredential">NetworkCredential</see>.</exception>
		public override ICredentials Credentials
		{
			get { return _credentials; }
			set
			{
				lock (this)
				{
					// Only a NetworkCredential is accepted, because login reads its user name and
					// password directly.
					if(value != null && !(value is NetworkCredential))
						throw new NotSupportedException(Messages.GetString("ArgumentUnsupportedCredential"));

					// The type check runs first, so an unsupported type reports NotSupported even
					// while an operation is pending.
					CheckState ();
					_credentials = (NetworkCredential)value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the collection of header name/value pairs associated with the request.
		/// </summary>
		/// <value>A WebHeaderCollection that contains the header name/value pairs associated with this request.</value>
		public override WebHeaderCollection Headers
		{
			get { return _headers; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				lock (this)
				{
					CheckState ();
					_headers = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the protocol method to use in this request (RETR or STOR).
		/// </summary>
		/// <value>The protocol method to use in this request. The default value is RETR.</value>
		public override string Method
		{
			// Returns "RETR" or "STOR".
			get { return _method.ToString().ToUpper(); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				lock (this)
				{
					CheckState ();
					// The match ignores case, e.g. "get" gives RETR.
					switch(value.ToUpper())
					{
						case "GET":
						case "RETR":
							_method = FtpMethod.RETR;
							return;
						case "PUT":
						case "STOR":
							_method = FtpMethod.STOR;
							return;
						default:
							throw new ArgumentException(Messages.GetString(typeof (FtpStrings), "WebRequestInvalidMethod"), value);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to pre-authenticate the request.
		/// </summary>
		/// <value>Always false.</value>
		/// <remarks>Always <b>false</b>.</remarks>
		public override bool PreAuthenticate
		{
			// Always false; assignments are discarded.
			get { return false; }
			set { }
		}

		/// <summary>
		/// Gets or sets the network proxy to use to access this Internet resource.
		/// </summary>
		/// <value>An IWebProxy instance to use with this request.</value>
		public override IWebProxy Proxy
		{
			get { return _proxy; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				// A value that is not an FtpProxy is stored but not used when connecting.
				_proxy = value;
			}
		}
		
		/// <summary>
		/// Gets the URI of the Internet resource associated with the request.
		/// </summary>
		public override Uri RequestUri
		{
			get { return _uri; }
		}

		/// <summary>
		/// Gets or sets the length of time until the request times out.
		/// </summary>
		public override int Timeout
		{
			get { return _timeout; }
			set
			{
				// -1 (Infinite) is allowed; anything below it throws. 0 becomes Infinite and
				// 1..999 is raised to 1000, e.g. 250 -> 1000. The default is 60000 ms.
				if (value < System.Threading.Timeout.Infinite)
					throw new ArgumentOutOfRangeException("value");

				if (value < 1)
					value = System.Threading.Timeout.Infinite;
				else if (value < 1000)
					value = 1000;

				_timeout = value;
			}
		}

		#endregion Properties

	}//FtpWebRequest
}
