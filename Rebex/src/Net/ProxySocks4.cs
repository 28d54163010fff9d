/*
 * SOCKS4 proxy: the shared base class constructed with its flag false.
 */
using System.Net.Sockets;

namespace Rebex.Net
{
	internal class ProxySocks4 : ProxySocks4Base
	{
		public ProxySocks4(Socket socket)
			: base(socket, false)
		{
		}
	}
}
