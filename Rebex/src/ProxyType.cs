namespace Rebex
{
	/// <summary>
	/// Specifies the proxy a <see cref="Rebex.Net.ProxySocket"/> connects through.
	/// </summary>
	internal enum ProxyType
	{
		None,
		Socks4,
		Socks4a,
		Socks5,
		HttpConnect
	}
}
