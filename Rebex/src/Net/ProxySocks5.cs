using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Rebex.Net
{
	/// <summary>
	/// The SOCKS 5 requests, with no authentication, or with user name and password when a user
	/// name is set.
	/// </summary>
	internal class ProxySocks5 : ProxySocksBase
	{
		/// <summary>
		/// Texts of the reply codes 1 to 8; higher codes are unknown errors.
		/// </summary>
		private static readonly string[] _replyErrors = {
			"Socks5GeneralFailure",
			"Socks5ConnectionNotAllowed",
			"Socks5NetworkUnreachable",
			"Socks5HostUnreachable",
			"Socks5ConnectionRefused",
			"Socks5TtlExpired",
			"Socks5CommandNotSupported",
			"Socks5AddressTypeNotSupported" };

		public ProxySocks5(Socket socket)
			: base(socket)
		{
		}

		private static ProxySocketException Fail(string key, ProxySocketExceptionStatus status)
		{
			return new ProxySocketException(Messages.GetString(typeof(ProxySocketStrings), key), status);
		}

		/// <summary>
		/// Writes a length byte and the text.
		/// </summary>
		private static void WriteString(MemoryStream stream, string text)
		{
			byte[] data = Encoding.ASCII.GetBytes(text);
			stream.WriteByte((byte)data.Length);
			stream.Write(data, 0, data.Length);
		}

		/// <summary>
		/// Agrees on the method and logs in where asked before the request.
		/// </summary>
		protected override IPEndPoint Request(byte command, string serverName, int serverPort)
		{
			ConnectToProxy();

			// VER 5, NMETHODS, METHODS: 0 = no authentication, 2 = user name and password.
			bool login = _proxyUserName.Length > 0;
			Socket.Send(login ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 });
			byte[] reply = Receive(2);
			if (reply[0] != 5)
				throw Fail("Socks5NotSupported", ProxySocketExceptionStatus.ServerProtocolViolation);

			if (login && reply[1] == 2)
			{
				// VER 1, ULEN, UNAME, PLEN, PASSWD; the reply's STATUS 0 is success.
				MemoryStream auth = new MemoryStream();
				auth.WriteByte(1);
				WriteString(auth, _proxyUserName);
				WriteString(auth, _proxyPassword);
				Socket.Send(auth.ToArray());
				if (Receive(2)[1] != 0)
					throw Fail("Socks5AuthenticationFailed", ProxySocketExceptionStatus.ProtocolError);
			}
			else if (reply[1] != 0)
			{
				throw Fail("Socks5NoAcceptableMethods", ProxySocketExceptionStatus.ProtocolError);
			}

			// VER 5, CMD, RSV, ATYP (1 = IPv4, 3 = name), DST.ADDR, DST.PORT
			MemoryStream request = new MemoryStream();
			request.WriteByte(5);
			request.WriteByte(command);
			request.WriteByte(0);
			IPEndPoint endPoint = ProxySocket.ToEndPoint(serverName, serverPort);
			if (endPoint != null)
			{
				request.WriteByte(1);
				request.Write(endPoint.Address.GetAddressBytes(), 0, 4);
			}
			else
			{
				request.WriteByte(3);
				WriteString(request, serverName);
			}
			request.WriteByte((byte)(serverPort >> 8));
			request.WriteByte((byte)serverPort);
			Socket.Send(request.ToArray());

			return ReadReply();
		}

		/// <summary>
		/// Reads a reply: VER 5, REP (0 = succeeded), RSV, ATYP, BND.ADDR, BND.PORT.
		/// </summary>
		protected override IPEndPoint ReadReply()
		{
			byte[] reply = Receive(4);
			if (reply[0] != 5)
				throw Fail("Socks5InvalidResponse", ProxySocketExceptionStatus.ServerProtocolViolation);
			if (reply[1] != 0)
				throw Fail(reply[1] <= _replyErrors.Length ? _replyErrors[reply[1] - 1] : "Socks5UnknownError", ProxySocketExceptionStatus.ProtocolError);

			switch (reply[3])
			{
				case 1:
					byte[] bound = Receive(6);
					return ReplyEndPoint(new byte[] { bound[0], bound[1], bound[2], bound[3] }, (bound[4] << 8) | bound[5]);
				case 3:
					throw Fail("Socks5DomainResponseInsteadIp", ProxySocketExceptionStatus.ServerProtocolViolation);
				case 4:
					throw Fail("Socks5NewIpResponse", ProxySocketExceptionStatus.ServerProtocolViolation);
				default:
					throw Fail("Socks5UnknownAddressType", ProxySocketExceptionStatus.ServerProtocolViolation);
			}
		}
	}
}
