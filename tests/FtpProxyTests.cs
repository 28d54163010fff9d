/*
 * Runs list, download and upload through each proxy type Ftp supports. For each type a real proxy
 * listens on loopback at a port read from the environment. ListDownloadAndUpload connects by the
 * name in FTP_PROXIED_HOST and checks that the control connection's peer is the proxy. It then
 * compares the bytes moved in both directions with the server's folder. Other tests cover a
 * refused SOCKS5 password and a bypass list that sends a host past a proxy with nothing behind it.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Rebex.Net;
using Xunit;

/// <summary>
/// Each proxy type against the real proxy that tests/run started in front of the FTP server.
/// The server is named by FTP_PROXIED_HOST, a name for 127.0.0.1, as WebProxy never sends a
/// host written as loopback through a proxy.
/// </summary>
public class FtpProxyTests
{
	static readonly string Host = Environment.GetEnvironmentVariable("FTP_PROXIED_HOST");

	/// <summary>
	/// int.Parse rejects null, so a missing variable fails the test here, before any connection is
	/// made.
	/// </summary>
	static int Port(string variable)
	{
		return int.Parse(Environment.GetEnvironmentVariable(variable));
	}

	/// <summary>
	/// Logs in through the proxy, lists, downloads and uploads a file; checks that the control
	/// connection went to the proxy.
	/// </summary>
	static void ListDownloadAndUpload(FtpProxy proxy, bool passive, string serverName)
	{
		// Folder recreates the folder on each call, so a second run on the same proxy starts from
		// one file again.
		string folder = FtpServer.Folder("proxied");
		byte[] data = Encoding.ASCII.GetBytes("came through the proxy");
		File.WriteAllBytes(Path.Combine(folder, "through.txt"), data);

		using (Ftp ftp = new Ftp())
		{
			ftp.Proxy = proxy;
			ftp.Passive = passive;
			ftp.Connect(serverName, FtpServer.Port);
			// RemoteEndPoint is the socket's peer, so its port equals the proxy's port only when
			// the connection went through the proxy.
			Assert.Equal(proxy.Port, ((IPEndPoint)ftp.RemoteEndPoint).Port);
			ftp.Login(FtpServer.User, FtpServer.Password);
			ftp.ChangeDirectory("/proxied");
			ftp.SetTransferType(FtpTransferType.Binary);

			Assert.Equal(new[] { "through.txt" }, ftp.GetNameList());
			MemoryStream copy = new MemoryStream();
			ftp.GetFile("through.txt", copy);
			Assert.Equal(data, copy.ToArray());

			byte[] sent = Encoding.ASCII.GetBytes("went through the proxy");
			Assert.Equal(sent.Length, ftp.PutFile(new MemoryStream(sent), "sent.txt"));
			Assert.Equal(sent, File.ReadAllBytes(Path.Combine(folder, "sent.txt")));
			ftp.Disconnect();
		}
	}

	[Fact]
	public void Socks4CarriesPassiveAndActiveTransfers()
	{
		FtpProxy proxy = new FtpProxy(FtpProxyType.Socks4, "127.0.0.1", Port("SOCKS_PORT"));
		ListDownloadAndUpload(proxy, true, Host);
		// The same proxy object carries passive mode first and active mode second.
		ListDownloadAndUpload(proxy, false, Host);
	}

	[Fact]
	public void Socks4aLetsTheProxyResolveTheName()
	{
		ListDownloadAndUpload(new FtpProxy(FtpProxyType.Socks4a, "127.0.0.1", Port("SOCKS4A_PORT")), true, Host);
	}

	[Fact]
	public void Socks5CarriesPassiveAndActiveTransfers()
	{
		FtpProxy proxy = new FtpProxy(FtpProxyType.Socks5, "127.0.0.1", Port("SOCKS_PORT"));
		ListDownloadAndUpload(proxy, true, Host);
		ListDownloadAndUpload(proxy, false, Host);
	}

	[Fact]
	public void Socks5LogsInWithUserAndPassword()
	{
		// The SOCKS credentials come from the environment, as the proxy was started with them.
		NetworkCredential user = new NetworkCredential(Environment.GetEnvironmentVariable("SOCKS_USER"), Environment.GetEnvironmentVariable("SOCKS_PASSWORD"));
		FtpProxy proxy = new FtpProxy(FtpProxyType.Socks5, "127.0.0.1", Port("SOCKS_PORT"), user);
		ListDownloadAndUpload(proxy, true, Host);
		ListDownloadAndUpload(proxy, false, Host);
	}

	[Fact]
	public void Socks5RefusesAWrongPassword()
	{
		NetworkCredential user = new NetworkCredential(Environment.GetEnvironmentVariable("SOCKS_USER"), "wrong");
		using (Ftp ftp = new Ftp())
		{
			ftp.Proxy = new FtpProxy(FtpProxyType.Socks5, "127.0.0.1", Port("SOCKS_PORT"), user);
			// The proxy's refusal surfaces as an FtpException with SocketError status that wraps a
			// ProxySocketException with ProtocolError status, and the session ends up
			// Disconnected.
			FtpException e = Assert.Throws<FtpException>(() => ftp.Connect(Host, FtpServer.Port));
			ProxySocketException inner = Assert.IsType<ProxySocketException>(e.InnerException);
			Assert.Equal(ProxySocketExceptionStatus.ProtocolError, inner.Status);
			Assert.Equal(FtpExceptionStatus.SocketError, e.Status);
			Assert.Equal(FtpState.Disconnected, ftp.State);
		}
	}

	[Fact]
	public void HttpConnectTunnelsEvenWhenActiveIsAsked()
	{
		// Active mode is requested, yet the transfers succeed, so the HTTP CONNECT tunnel carries
		// them.
		ListDownloadAndUpload(new FtpProxy(FtpProxyType.HttpConnect, "127.0.0.1", Port("HTTP_PROXY_PORT")), false, Host);
	}

	[Fact]
	public void FtpUserNamesTheServerInTheUserName()
	{
		ListDownloadAndUpload(new FtpProxy(FtpProxyType.FtpUser, "127.0.0.1", Port("FTP_USER_PROXY_PORT")), true, Host);
	}

	[Fact]
	public void FtpSiteAndFtpOpenNameTheServerInTheirCommand()
	{
		ListDownloadAndUpload(new FtpProxy(FtpProxyType.FtpSite, "127.0.0.1", Port("FTP_RELAY_PORT")), true, Host);
		// Both types use the same relay port, and each run starts from a freshly made folder.
		ListDownloadAndUpload(new FtpProxy(FtpProxyType.FtpOpen, "127.0.0.1", Port("FTP_RELAY_PORT")), true, Host);
	}

	[Fact]
	public void HostsOnTheBypassListGoDirect()
	{
		// The proxy's port has nothing behind it; only the bypass lets the connection through.
		FtpProxy dead = new FtpProxy(FtpProxyType.Socks5, "127.0.0.1", 1, false, new[] { Host }, null);
		using (Ftp ftp = new Ftp())
		{
			ftp.Proxy = dead;
			ftp.Connect(Host, FtpServer.Port);
			// The peer port is the server's port, so the host on the bypass list went direct.
			Assert.Equal(FtpServer.Port, ((IPEndPoint)ftp.RemoteEndPoint).Port);
		}

		// A new proxy gives its own address for a host not on the list.
		Assert.Equal(new Uri("socks5://127.0.0.1:1"), new FtpProxy(FtpProxyType.Socks5, "127.0.0.1", 1).GetProxy(new Uri("ftp://" + Host + "/")));

		// With the list emptied, the same host goes to the dead proxy, and the refused connection
		// surfaces as ConnectFailure.
		dead.BypassList = new string[0];
		using (Ftp ftp = new Ftp())
		{
			ftp.Proxy = dead;
			FtpException e = Assert.Throws<FtpException>(() => ftp.Connect(Host, FtpServer.Port));
			Assert.Equal(FtpExceptionStatus.ConnectFailure, e.Status);
		}
	}
}
