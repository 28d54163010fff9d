using System;
using System.Net;
using System.Net.Sockets;

namespace Rebex.Net
{
	/// <summary>
	/// What the SOCKS proxies share: connecting sends a CONNECT request, listening a BIND
	/// request, and accepting waits for the BIND's second reply. Each handshake runs on a pool
	/// thread.
	/// </summary>
	internal abstract class ProxySocksBase : ProxyBase
	{
		/// <summary>
		/// The server this socket was connected to. A BIND names the control connection's server
		/// as the peer expected to connect.
		/// </summary>
		private string _serverName;
		private int _serverPort;

		protected ProxySocksBase(Socket socket)
			: base(socket)
		{
		}

		public override IAsyncResult BeginAccept(AsyncCallback callback, object state)
		{
			// The proxy's second reply to the BIND tells that the server has connected.
			return Run("Accept", callback, state, ReadReply);
		}

		public override IAsyncResult BeginConnect(IPEndPoint endPoint, AsyncCallback callback, object state)
		{
			return BeginConnect(endPoint.Address.ToString(), endPoint.Port, callback, state);
		}

		public override IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state)
		{
			_serverName = serverName;
			_serverPort = serverPort;
			return Run("Connect", callback, state, delegate { return Request(1, serverName, serverPort); });
		}

		public override IAsyncResult BeginListen(ProxyBase controlSocket, AsyncCallback callback, object state)
		{
			ProxySocksBase control = (ProxySocksBase)controlSocket;
			return Run("Listen", callback, state, delegate { return Request(2, control._serverName, control._serverPort); });
		}

		/// <summary>
		/// Connects to the proxy, sends the request (1 = CONNECT, 2 = BIND) and reads the reply.
		/// </summary>
		protected abstract IPEndPoint Request(byte command, string serverName, int serverPort);

		/// <summary>
		/// Reads a reply of the proxy and gives the address it names.
		/// </summary>
		protected abstract IPEndPoint ReadReply();
	}
}
