/*
 * SOCKS4a variant: the same shared base class, with its flag true.
 */
using System.Net.Sockets;

namespace Rebex.Net
{
	internal class ProxySocks4a : ProxySocks4Base
	{
		public ProxySocks4a(Socket socket)
			: base(socket, true)
		{
		}
	}
}
