using System;
using System.Net;
using System.Net.Sockets;

namespace Rebex.Net
{
	/// <summary>
	/// A TCP socket that connects, listens and accepts through the proxy of its type.
	/// </summary>
	public class ProxySocket
	{
		private ProxyBase _proxy;

		/// <summary>
		/// Creates the socket with the proxy that <see cref="ProxyBase.Create(Socket, ProxyType, string, int, string, string)"/>
		/// makes for the type, host, port and credentials.
		/// </summary>
		internal ProxySocket(ProxyType type, string proxyHost, int proxyPort, string userName, string password)
		{
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			_proxy = ProxyBase.Create(socket, type, proxyHost, proxyPort, userName, password);
		}

		/// <summary>
		/// Gives an endpoint for an address literal, or null for a name that must be resolved.
		/// </summary>
		public static IPEndPoint ToEndPoint(string host, int port)
		{
			IPAddress address;
			if (IPAddress.TryParse(host, out address))
				return new IPEndPoint(address, port);
			return null;
		}

		/// <summary>
		/// Begins to accept the connection announced by <see cref="BeginListen"/>.
		/// </summary>
		public IAsyncResult BeginAccept(AsyncCallback callback, object state)
		{
			return _proxy.BeginAccept(callback, state);
		}

		/// <summary>
		/// Begins to connect to the endpoint.
		/// </summary>
		public IAsyncResult BeginConnect(IPEndPoint endPoint, AsyncCallback callback, object state)
		{
			return _proxy.BeginConnect(endPoint, callback, state);
		}

		/// <summary>
		/// Begins to connect to the server by name and port.
		/// </summary>
		public IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state)
		{
			return _proxy.BeginConnect(serverName, serverPort, callback, state);
		}

		/// <summary>
		/// Begins to listen for a connection from the server that controlSocket is connected to.
		/// </summary>
		public IAsyncResult BeginListen(ProxySocket controlSocket, AsyncCallback callback, object state)
		{
			return _proxy.BeginListen(controlSocket._proxy, callback, state);
		}

		/// <summary>
		/// Closes the socket.
		/// </summary>
		public void Close()
		{
			_proxy.Socket.Close();
		}

		/// <summary>
		/// Ends an accept; throws its error.
		/// </summary>
		public void EndAccept(IAsyncResult asyncResult)
		{
			_proxy.End(asyncResult, "Accept");
		}

		/// <summary>
		/// Ends a connect; throws its error.
		/// </summary>
		public void EndConnect(IAsyncResult asyncResult)
		{
			_proxy.End(asyncResult, "Connect");
		}

		/// <summary>
		/// Ends a listen and gives the endpoint the server must connect to.
		/// </summary>
		public IPEndPoint EndListen(IAsyncResult asyncResult)
		{
			return (IPEndPoint)_proxy.End(asyncResult, "Listen");
		}

		/// <summary>
		/// Receives into the buffer; returns the number of bytes received.
		/// </summary>
		public int Receive(byte[] buffer)
		{
			return _proxy.Socket.Receive(buffer);
		}

		/// <summary>
		/// Sends the whole buffer.
		/// </summary>
		public int Send(byte[] buffer)
		{
			return _proxy.Socket.Send(buffer);
		}

		/// <summary>
		/// Sends the first size bytes of the buffer.
		/// </summary>
		public int Send(byte[] buffer, int size, SocketFlags socketFlags)
		{
			return _proxy.Socket.Send(buffer, size, socketFlags);
		}

		/// <summary>
		/// Sends size bytes of the buffer from offset.
		/// </summary>
		public int Send(byte[] buffer, int offset, int size, SocketFlags socketFlags)
		{
			return _proxy.Socket.Send(buffer, offset, size, socketFlags);
		}

		/// <summary>
		/// Disables sends, receives or both.
		/// </summary>
		public void Shutdown(SocketShutdown how)
		{
			_proxy.Socket.Shutdown(how);
		}

		/// <summary>
		/// Gets the number of bytes ready to read.
		/// </summary>
		public int Available
		{
			get { return _proxy.Socket.Available; }
		}

		/// <summary>
		/// Gets the local endpoint.
		/// </summary>
		public IPEndPoint LocalEndPoint
		{
			get { return (IPEndPoint)_proxy.Socket.LocalEndPoint; }
		}

		/// <summary>
		/// Gets the remote endpoint (the proxy's, when a proxy is used).
		/// </summary>
		public IPEndPoint RemoteEndPoint
		{
			get { return (IPEndPoint)_proxy.Socket.RemoteEndPoint; }
		}

		/// <summary>
		/// Gets the underlying socket.
		/// </summary>
		public Socket Socket
		{
			get { return _proxy.Socket; }
		}
	}
}
