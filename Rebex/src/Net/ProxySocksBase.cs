using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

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
		/// Runs the work of a begun operation on a pool thread; its value becomes the result, and
		/// what it throws the error.
		/// </summary>
		private IAsyncResult Run(string method, AsyncCallback callback, object state, Func<object> work)
		{
			Begin(method, callback, state);
			ProxyAsyncResult result = _asyncResult;
			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					result.SetResult(work());
				}
				catch (Exception e)
				{
					SetError(e);
				}
				finally
				{
					Finish();
				}
			});
			return result;
		}

		/// <summary>
		/// Connects the socket to the proxy server, resolving its name when it is no address.
		/// </summary>
		protected void ConnectToProxy()
		{
			IPEndPoint endPoint = ProxySocket.ToEndPoint(_proxyHost, _proxyPort);
			if (endPoint == null)
				endPoint = new IPEndPoint(Resolve(_proxyHost, ProxySocketExceptionStatus.ProxyNameResolutionFailure), _proxyPort);

			try
			{
				Socket.Connect(endPoint);
			}
			catch (SocketException e)
			{
				throw new ProxySocketException(e.Message, ProxySocketExceptionStatus.ConnectFailure, e);
			}
		}

		/// <summary>
		/// Gives the first IPv4 address of the host name.
		/// </summary>
		protected static IPAddress Resolve(string host, ProxySocketExceptionStatus status)
		{
			try
			{
				foreach (IPAddress address in Dns.GetHostEntry(host).AddressList)
				{
					if (address.AddressFamily == AddressFamily.InterNetwork)
						return address;
				}
			}
			catch (SocketException)
			{
			}
			throw new ProxySocketException(Messages.GetString(typeof(ProxySocketStrings), "ResolveFailed"), status);
		}

		/// <summary>
		/// Receives exactly count bytes from the proxy.
		/// </summary>
		protected byte[] Receive(int count)
		{
			byte[] data = new byte[count];
			int offset = 0;
			while (offset < count)
			{
				int received = Socket.Receive(data, offset, count - offset, SocketFlags.None);
				if (received == 0)
					throw new ProxySocketException(Messages.GetString(typeof(ProxySocketStrings), "NotConnected"), ProxySocketExceptionStatus.ConnectionClosed);
				offset += received;
			}
			return data;
		}

		/// <summary>
		/// Gives the endpoint a proxy reply names; an unspecified address (0.0.0.0) stands for the
		/// proxy's own.
		/// </summary>
		protected IPEndPoint ReplyEndPoint(byte[] address, int port)
		{
			IPAddress ip = new IPAddress(address);
			if (ip.Equals(IPAddress.Any))
				ip = ((IPEndPoint)Socket.RemoteEndPoint).Address;
			return new IPEndPoint(ip, port);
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
