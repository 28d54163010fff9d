using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Rebex.Net
{
	/// <summary>
	/// Connects through a SOCKS 4 or 4a proxy (CONNECT), and listens and accepts through its BIND
	/// request. Socks4 needs an address and resolves names here; Socks4a sends the name for the
	/// proxy to resolve.
	/// </summary>
	internal class ProxySocks4Base : ProxyBase
	{
		private bool _socks4a;

		/// <summary>
		/// The server this socket was connected to. A BIND names the control connection's server
		/// as the peer expected to connect.
		/// </summary>
		private string _serverName;
		private int _serverPort;

		public ProxySocks4Base(Socket socket, bool socks4a)
			: base(socket)
		{
			_socks4a = socks4a;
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
			ProxySocks4Base control = (ProxySocks4Base)controlSocket;
			return Run("Listen", callback, state, delegate { return Request(2, control._serverName, control._serverPort); });
		}

		/// <summary>
		/// Sends the request (1 = CONNECT, 2 = BIND) and reads the reply.
		/// </summary>
		private IPEndPoint Request(byte command, string serverName, int serverPort)
		{
			IPEndPoint endPoint = ProxySocket.ToEndPoint(serverName, serverPort);
			byte[] address;
			if (endPoint != null)
				address = endPoint.Address.GetAddressBytes();
			else if (_socks4a)
				address = new byte[] { 0, 0, 0, 1 }; // 0.0.0.x announces a name after the user id
			else
				address = Resolve(serverName, ProxySocketExceptionStatus.NameResolutionFailure).GetAddressBytes();

			ConnectToProxy();

			// VN 4, CD, DSTPORT, DSTIP, USERID, 0 [, host name, 0]
			MemoryStream request = new MemoryStream();
			request.WriteByte(4);
			request.WriteByte(command);
			request.WriteByte((byte)(serverPort >> 8));
			request.WriteByte((byte)serverPort);
			request.Write(address, 0, 4);
			byte[] user = Encoding.ASCII.GetBytes(_proxyUserName);
			request.Write(user, 0, user.Length);
			request.WriteByte(0);
			if (endPoint == null && _socks4a)
			{
				byte[] name = Encoding.ASCII.GetBytes(serverName);
				request.Write(name, 0, name.Length);
				request.WriteByte(0);
			}
			Socket.Send(request.ToArray());

			return ReadReply();
		}

		/// <summary>
		/// Reads a reply: VN 0, CD (90 = granted), DSTPORT, DSTIP.
		/// </summary>
		private IPEndPoint ReadReply()
		{
			byte[] reply = Receive(8);
			if (reply[1] != 90)
				throw new ProxySocketException(
					Messages.GetString(typeof(ProxySocketStrings), "Socks4RequestFailed", reply[1]),
					ProxySocketExceptionStatus.ProtocolError);

			return ReplyEndPoint(new byte[] { reply[4], reply[5], reply[6], reply[7] }, (reply[2] << 8) | reply[3]);
		}
	}
}
