using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Rebex.Net
{
	/// <summary>
	/// The SOCKS 4 and 4a requests. Socks4 needs an address and resolves names here; Socks4a sends
	/// the name for the proxy to resolve.
	/// </summary>
	internal class ProxySocks4Base : ProxySocksBase
	{
		private bool _socks4a;

		public ProxySocks4Base(Socket socket, bool socks4a)
			: base(socket)
		{
			_socks4a = socks4a;
		}

		protected override IPEndPoint Request(byte command, string serverName, int serverPort)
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
		protected override IPEndPoint ReadReply()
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
