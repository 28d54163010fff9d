namespace Rebex.Net
{
	/// <summary>
	/// Specifies the type of proxy server used by <see cref="FtpProxy"/>.
	/// </summary>
	public enum FtpProxyType
	{
		/// <summary>
		/// No proxy.
		/// </summary>
		None,

		/// <summary>
		/// SOCKS version 4.
		/// </summary>
		Socks4,

		/// <summary>
		/// SOCKS version 4a (host names resolved by the proxy).
		/// </summary>
		Socks4a,

		/// <summary>
		/// SOCKS version 5.
		/// </summary>
		Socks5,

		/// <summary>
		/// HTTP tunnel through the CONNECT method.
		/// </summary>
		HttpConnect,

		/// <summary>
		/// HTTP tunnel through the PUT method (not supported yet).
		/// </summary>
		HttpPut,

		/// <summary>
		/// HTTP tunnel through a protocol upgrade (not supported yet).
		/// </summary>
		HttpUpgrade,

		/// <summary>
		/// FTP proxy reached with "SITE host".
		/// </summary>
		FtpSite,

		/// <summary>
		/// FTP proxy reached with "USER user@host".
		/// </summary>
		FtpUser,

		/// <summary>
		/// FTP proxy reached with "OPEN host".
		/// </summary>
		FtpOpen
	}
}
