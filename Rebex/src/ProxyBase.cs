using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Rebex.Net;

namespace Rebex
{
	/// <summary>
	/// ProxyBase is a base class for socket proxy implementations.
	/// </summary>
	internal abstract class ProxyBase
	{
		/// <summary>
		/// Fields
		/// </summary>
		private Socket _socket;
		protected ProxyAsyncResult _asyncResult = null;
		protected string _proxyHost = null;
		protected string _proxyPassword = null;
		protected int _proxyPort = -1;
		protected string _proxyUserName = null;

		
		#region Construction

		public ProxyBase(Socket socket)
		{
			_socket = socket;
		}
		#endregion Construction
		
		
		#region Protected functions

		/// <summary>
		/// Signalizes the start of the async operation.
		/// </summary>
		protected void Begin(string method, AsyncCallback callback, object state)
		{
			// Only one async operation per proxy. _asyncResult stays set until End or CancelBegin
			// clears it.
			if(_asyncResult != null)
				throw new InvalidOperationException(Messages.GetString("AsyncCallPending"));
			_asyncResult = new ProxyAsyncResult(this, method, callback, state); 
		}

		/// <summary>
		/// Cancels the new async operation (due to failure at the beginning).
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		protected Exception CancelBegin(Exception e)
		{
			// Clears the pending result so another Begin can follow. A SocketException is wrapped
			// as ProxySocketException; other exceptions are returned unchanged for the caller to
			// throw.
			_asyncResult = null;
			
			SocketException se = e as SocketException;
			if (se != null)
				return new ProxySocketException(se);
			
			return e;
		}

		/// <summary>
		/// Finishes the asynchronous operation.
		/// </summary>
		protected void Finish()
		{
			// Copied to a local so a concurrent End that clears _asyncResult cannot null it
			// between the check and the call.
			ProxyAsyncResult result = _asyncResult;
			if (result != null)
				result.Finish();
		}

		/// <summary>
		/// Sets the exception for the async operation if exists.
		/// </summary>
		/// <param name="e"></param>
		protected void SetError(Exception e)
		{
			ProxyAsyncResult result = _asyncResult;
			// With no pending operation the error is dropped.
			if(result == null)
				return;

			SocketException se = e as SocketException;
			if(se == null)
				result.SetError(e);
			else
				result.SetError(new ProxySocketException(se));
		}

		#endregion Protected functions


		#region Public functions

		/// <summary>
		/// Begins an asynchronous operation to accept a request from the proxy server.
		/// </summary>
		/// <param name="callback"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public abstract IAsyncResult BeginAccept(AsyncCallback callback, object state);

		/// <summary>
		/// Builds a proxy of the same concrete type as controlSocket for another socket and copies
		/// its host, port and credentials. controlSocket must not be null.
		/// </summary>
		public static ProxyBase Create(Socket socket, ProxyBase controlSocket)
		{
			if (controlSocket is ProxyNone)
			{
				return new ProxyNone(socket);
			}

			Type t = controlSocket.GetType();

			object[] param = new object[1];
			param[0] = socket;
			// Reflection calls the subclass constructor that takes a single Socket, so every
			// subclass needs one.
			ProxyBase psocket = (ProxyBase)t.InvokeMember(null, BindingFlags.CreateInstance, null, null, param);

			psocket._proxyHost = controlSocket._proxyHost;
			psocket._proxyPort = controlSocket._proxyPort;
			psocket._proxyUserName = controlSocket._proxyUserName;
			psocket._proxyPassword = controlSocket._proxyPassword;
			
			return psocket;
		}

		public static ProxyBase Create(Socket socket, ProxyType type, string host, int port, string userName, string password)
		{
			// The host is checked only when a proxy is used. Whitespace-only hosts are rejected.
			// The port is not checked.
			if(type != ProxyType.None)
			{
				if(host == null)
					throw new ProxySocketException(Messages.GetString("ArgumentNullHostname"), ProxySocketExceptionStatus.ProxyNameResolutionFailure);
				if(host.Trim().Length == 0)
					throw new ProxySocketException(Messages.GetString("ArgumentEmptyHostname"), ProxySocketExceptionStatus.ProxyNameResolutionFailure);
			}

			ProxyBase psocket;
			switch(type)
			{
				case ProxyType.Socks4:
					psocket = new ProxySocks4(socket);
					break;

				case ProxyType.Socks4a:
					psocket = new ProxySocks4a(socket);
					break;
						
				case ProxyType.Socks5:
					psocket = new ProxySocks5(socket);
					break;
						
				case ProxyType.HttpConnect:
					psocket = new ProxyHttpConnect(socket);
					break;

				// Unknown type values fall back to no proxy.
				default:
					psocket = new ProxyNone(socket);
					break;
			}
				
			psocket._proxyHost = host;
			psocket._proxyPort = port;
			
			// Null credentials are stored as empty strings, so proxies built here never hold null.
			if(userName != null)
				psocket._proxyUserName = userName;
			else
				psocket._proxyUserName = "";

			if(password != null)
				psocket._proxyPassword = password;
			else
				psocket._proxyPassword = "";
				
			return psocket;
		}
		
		/// <summary>
		/// Begins an asynchronous operation to connect to the remote host.
		/// </summary>
		/// <param name="endPoint"></param>
		/// <param name="callback"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public abstract IAsyncResult BeginConnect(IPEndPoint endPoint, AsyncCallback callback, object state);

		/// <summary>
		/// Begins an asynchronous operation to connect to a remote host.
		/// </summary>
		/// <param name="serverName"></param>
		/// <param name="serverPort"></param>
		/// <param name="callback"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public abstract IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state);
		
		/// <summary>
		/// Begins an asynchronous operation to do bind using the proxy server.
		/// </summary>
		/// <param name="controlSocket"></param>
		/// <param name="callback"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public abstract IAsyncResult BeginListen(ProxyBase controlSocket, AsyncCallback callback, object state);

		/// <summary>
		/// Gets the socket when the async connection completes OK.
		/// </summary>
		/// <param name="asyncResult"></param>
		/// <returns></returns>
		public object End(IAsyncResult asyncResult, string method)
		{
			if (asyncResult == null)
				throw new ArgumentNullException("asyncResult");

			ProxyAsyncResult result = asyncResult as ProxyAsyncResult;
			// The result must come from this proxy instance and have the same method name.
			if (result == null || result.AsyncObject != this || result.Method != method)
				throw new ArgumentException(Messages.GetString("InvalidEndCall", method));

			// wait for operation to complete
			result.Wait();

			// clean things up (so any _socket call works again
			_asyncResult = null;
			
			// Throws if End was already called for this result.
			return result.End(method);
		}

		/// <summary>
		/// Sets the socket this proxy encapsulates.
		/// </summary>
		/// <param name="socket"></param>
		internal void SetSocket(Socket socket)
		{
			_socket = socket;
		}
		
		#endregion Public functions
		
		
		#region Public properties
		
		/// <summary>
		/// Gets the socket this proxy encapsulates.
		/// </summary>
		public Socket Socket
		{
			get { return _socket; }
		}
		#endregion Public properties
		
		
		#region Private/protected properties

		/// <summary>
		/// Returns the number of bytes ready to read. Returns 0 if nothing arrives within the poll.
		/// Returns -1 if the socket polls readable with no data, which for a connected socket means
		/// the peer closed the connection.
		/// </summary>
		protected int Available
		{
			get
			{
				try
				{
					int avail = _socket.Available;
					if(avail > 0)
						return avail;

					// The poll timeout is in microseconds: 1000 = 1 ms.
					if(!_socket.Poll(1000, SelectMode.SelectRead))
						return 0;

					avail = _socket.Available;
					if(avail > 0)
						return avail;
					
					return -1;	 
				}
				catch(SocketException e)
				{
					// Socket errors surface as ProxySocketException.
					throw new ProxySocketException(e);
				}
			}
		}
		#endregion Private/protected properties
	}
}
