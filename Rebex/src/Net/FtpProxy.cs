using System;
using System.Net;

namespace Rebex.Net
{
	/// <summary>
	/// Represents a proxy server used in FTP communication.
	/// </summary> 
	/// <remarks>
	/// <para>This class implements the <see cref="IWebProxy"/> interface.</para>
	/// <para>The following proxy types are supported: 
	/// <list type="bullet">
	/// <item><term><see cref="FtpProxyType.None"/>           </term> <description>No connection proxy.                                                </description></item>
	/// <item><term><see cref="FtpProxyType.Socks4"/>          </term> <description>SOCKS Protocol Version 4.                                          </description></item>
	/// <item><term><see cref="FtpProxyType.Socks4a"/>         </term> <description>SOCKS Protocol Version 4 (with host name support).                 </description></item>
	/// <item><term><see cref="FtpProxyType.Socks5"/>          </term> <description>SOCKS Protocol Version 5.                                          </description></item>
	/// <item><term><see cref="FtpProxyType.HttpConnect"/>     </term> <description>HTTP tunnel over CONNECT method (defined in section 5.2 of RFC 2817).</description></item>
	/// <item><term><see cref="FtpProxyType.HttpPut"/>         </term> <description>HTTP tunnel over PUT method (not supported yet).                    </description></item>
	/// </list>
	/// </para>
	/// </remarks>
	public class FtpProxy : IWebProxy
	{
		/// <summary>
		/// Username and password to the proxy server.
		/// </summary>
		private NetworkCredential _credentials = null;
		   
		/// <summary>
		/// Name or IP address of the proxy server.
		/// </summary>
		private string _host = null;

		/// <summary>
		/// The port on which the proxy server listens.
		/// </summary>
		private int _port = 21;
        
		/// <summary>
		/// .NET Framework General proxy (used to access list of bypassed hosts).
		/// </summary>
		private WebProxy _proxy = new WebProxy();

		/// <summary>
		/// Particular type of proxy server used in FTP connections.
		/// </summary>
		private FtpProxyType _type = FtpProxyType.None;

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpProxy"/> class that will use 
		/// no proxy.
		/// </summary>
		public FtpProxy()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpProxy"/> class that will use a proxy 
		/// at specified <b>host</b> and <b>port</b> (without authentication).  
		/// </summary>
		/// <param name="proxyType">Particular type of proxy server used in FTP connections.</param>
		/// <param name="host">Name or IP address of the proxy server.</param>
		/// <param name="port">The port on which the proxy server listens.</param>
		/// <exception cref="ArgumentOutOfRangeException">Proxy port is out of range. </exception>
		public FtpProxy(FtpProxyType proxyType, string host, int port)
		{
			// Every constructor goes through the property setters, so an undefined proxy type or a
			// port outside 1 to 65535 throws ArgumentOutOfRangeException. Host is stored without
			// any check.
			this.Type = proxyType;
			this.Host = host;
			this.Port = port;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpProxy"/> class that will use 
		/// a proxy at the specified <b>host</b> and <b>port</b> (communication will be authenticated 
		/// by <b>credentials</b>.)
		/// </summary>
		/// <param name="proxyType">Particular type of proxy server used in FTP connections.</param>
		/// <param name="host">Name or IP address of the proxy server.</param>
		/// <param name="port">The port on which the proxy server listens.</param>
		/// <param name="credentials">Username and password to the proxy server</param>
		/// <exception cref="ArgumentOutOfRangeException">Proxy port is out of range. </exception>
		public FtpProxy(FtpProxyType proxyType, string host, int port, NetworkCredential credentials)	
		{
			this.Type = proxyType;
			this.Host = host;
			this.Port = port;
			this.Credentials = credentials;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpProxy"/> class that will use 
		/// a proxy at the specified <b>host</b> and <b>port</b> (communication will be authenticated 
		/// by <b>username</b>.)
		/// </summary>
		/// <param name="proxyType">Particular type of proxy server used in FTP connections.</param>
		/// <param name="host">Name or IP address of the proxy server.</param>
		/// <param name="port">The port on which the proxy server listens.</param>
		/// <param name="username">Username to the proxy server</param>
		/// <exception cref="ArgumentOutOfRangeException">Proxy port is out of range. </exception>
		public FtpProxy(FtpProxyType proxyType, string host, int port, string username)	
		{
			this.Type = proxyType;
			this.Host = host;
			this.Port = port;
			// A username given alone is stored with an empty password, not a null one.
			this.Credentials = new NetworkCredential(username, "");
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpProxy"/> class that will use 
		/// a proxy at the specified <b>host</b> and <b>port</b> (communication will be authenticated 
		/// by <b>username</b> and <b>password</b>).
		/// </summary>
		/// <param name="proxyType">Particular type of proxy server used in FTP connections.</param>
		/// <param name="host">Name or IP address of the proxy server.</param>
		/// <param name="port">The port on which the proxy server listens.</param>
		/// <param name="bypassOnLocal">If set to true the local host will not use a proxy.</param>
		/// <param name="credentials">Username and password to the proxy server</param>
		/// <exception cref="ArgumentOutOfRangeException">Proxy port is out of range. </exception>
		public FtpProxy(FtpProxyType proxyType, string host, int port, bool bypassOnLocal, NetworkCredential credentials)	
		{
			this.Type = proxyType;
			this.Host = host;
			this.Port = port;
			this.BypassProxyOnLocal = bypassOnLocal;
			this.Credentials = credentials;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpProxy"/> class that will use 
		/// a proxy at the specified <b>host</b> and <b>port</b> (communication will be authenticated 
		/// by <b>username</b> and <b>password</b>).
		/// </summary>
		/// <param name="proxyType">Particular type of proxy server used in FTP connections.</param>
		/// <param name="host">Name or IP address of the proxy server.</param>
		/// <param name="port">The port on which the proxy server listens.</param>
		/// <param name="bypassOnLocal">If set to true the local host will not use a proxy.</param>
		/// <param name="bypassList">A regular expression indicating the addresses that don't use the proxy server.</param>
		/// <param name="credentials">Username and password to the proxy server</param>
		/// <exception cref="ArgumentOutOfRangeException">Proxy port is out of range. </exception>
		/// <exception cref="ArgumentNullException">BypassList is null.</exception>
		public FtpProxy(FtpProxyType proxyType, string host, int port, bool bypassOnLocal, string[] bypassList, NetworkCredential credentials)	
		{
			this.Type = proxyType;
			this.Host = host;
			this.Port = port;
			this.BypassProxyOnLocal = bypassOnLocal;
			// The BypassList setter rejects null, so a null bypassList throws
			// ArgumentNullException from this constructor.
			this.BypassList = bypassList;
			this.Credentials = credentials;
		}
	
		/// <summary>
		/// Creates a copy of this instance.
		/// </summary>
		/// <returns>A copy of this proxy.</returns>
		internal FtpProxy Clone()
		{
			// The copy is built through the same validating setters. Credentials is the same
			// NetworkCredential object, so setting UserName or Password on either proxy changes
			// both.
			return new FtpProxy
			{
				Type = this.Type,
				Host = this.Host,
				Port = this.Port,
				BypassProxyOnLocal = this.BypassProxyOnLocal,
				BypassList = this.BypassList,
				Credentials = this.Credentials
			};			
		}

		/// <summary>
		/// Create and configure a ProxySocket.
		/// </summary>
		/// <returns>Configured proxy socket.</returns>
		internal ProxySocket CreateSocket()
		{
			// Maps the public proxy type to the socket's own enum. HttpPut has no case and falls
			// to ProxyType.None.
			ProxyType type;
			switch (this._type)
			{
				case FtpProxyType.Socks4:
					type = ProxyType.Socks4;
					break;

				case FtpProxyType.Socks4a:
					type = ProxyType.Socks4a;
					break;

				case FtpProxyType.Socks5:
					type = ProxyType.Socks5;
					break;

				case FtpProxyType.HttpConnect:
					type = ProxyType.HttpConnect;
					break;

				default: // ProxyType.None
					type = ProxyType.None;
					break;
			}

			string user = null;
			string pass = null;

			// Credentials go to the socket only when a proxy type is set; with None, user and pass
			// stay null.
			if (type != ProxyType.None && _credentials != null)
			{
				user = _credentials.UserName;
				pass = _credentials.Password;
			}

			return new ProxySocket(type, _host, _port, user, pass);
		}

		/// <summary>
		/// Get proxy address for given destination.
		/// </summary>
		/// <param name="destination">Destination of connection.</param>
		/// <returns>The address of the proxy if destination address is not bypassed; <b>destination</b> otherwise.</returns>
		public Uri GetProxy(Uri destination)
		{
			if (destination == null)
				throw new ArgumentNullException("destination");

			// A bypassed destination comes back unchanged; otherwise the result is the address
			// built by SetAddress. IsBypassed builds it first, so the check sees the current values.
			if (IsBypassed(destination))
				return destination;
			else
			{
				SetAddress();
				return _proxy.Address;
			}
		}

		/// <summary>
		/// Determinate if host is bypassed.
		/// </summary>
		/// <param name="host">Destination address (uri).</param>
		/// <returns>True if address is bypassed; false otherwise.</returns>
		/// <exception cref="ArgumentNullException">Param <paramref name="host"/> is null.</exception>
		public bool IsBypassed(Uri host)
		{
			if (host == null)
				throw new ArgumentNullException("host");

			// Rebuilds the address first, because Type, Host and Port can change after
			// construction and the WebProxy must see the current values.
			SetAddress();

			return _proxy.IsBypassed(host);
		}

		/// <summary>
		/// Set address (in uri format).
		/// </summary>
		private void SetAddress() 
		{
			// With no proxy the WebProxy address is cleared rather than built.
			if (_type == FtpProxyType.None)
			{
				_proxy.Address = null;
				return;
			}

			string scheme;

			switch (_type)
			{
				case FtpProxyType.Socks4:
					scheme = "socks4";
					break;

				case FtpProxyType.Socks4a:
					scheme = "socks4a";
					break;

				case FtpProxyType.Socks5:
					scheme = "socks5";
					break;

				case FtpProxyType.HttpConnect:
					scheme = "http";				
					break;

				// HttpPut reaches this default branch and gets the ftp scheme.
				default: // case FtpProxyType.HttpPut:
					scheme = "ftp";
					break;
			}
	
			_proxy.Address = new Uri(scheme + "://" + _host + ":" + _port);
		}

		#region [.NET Framework General-proxy properties]

		/// <summary>
		/// List of bypassed addresses (of <see cref="String"/> type).
		/// </summary>
		public System.Collections.ArrayList BypassArrayList
		{
			get {
					return _proxy.BypassArrayList;
			}
		}

		/// <summary>
		/// A string array containing host names that don't use the proxy server.
		/// </summary>
		/// <exception cref="ArgumentNullException">The <see cref="BypassList"/> property is being set to null.</exception>
		public string[] BypassList
		{
			get {
					return _proxy.BypassList;
			}
			set { 
					// Null is rejected here before it reaches the WebProxy.
					if (value == null)
						throw new ArgumentNullException("value");

					_proxy.BypassList = value;
			}
		}

		/// <summary>
		/// A <see cref="Boolean"/> indicating whether to bypass the proxy server for local addresses.
		/// </summary>
		public bool BypassProxyOnLocal
		{
			get {
					return _proxy.BypassProxyOnLocal;
			}
			set { 
					_proxy.BypassProxyOnLocal = value;
			}
		}
		#endregion [.NET Framework General-proxy properties]

		/// <summary>
		/// Gets or sets authentication data (username and password) to the proxy server.
		/// </summary>
		/// <exception cref="NotSupportedException"/>
		public ICredentials Credentials
		{ 
			get
			{
				return _credentials;
			}
			set
			{
				// Only NetworkCredential is accepted because CreateSocket reads UserName and
				// Password from it. Null is allowed and clears the credentials.
				if (value != null && !(value is NetworkCredential))
					throw new NotSupportedException(Messages.GetString("ArgumentUnsupportedCredential"));
				else
					_credentials = (NetworkCredential)value;
			}
		}

		/// <summary>
		/// Gets or sets the name or IP address of the proxy server.
		/// </summary>
		public string Host
		{
			get
			{
				return _host;
			}
			set
			{
				_host = value;
			}
		}

		/// <summary>
		/// Gets or sets password of the user identified by the <see cref="UserName"/> property.
		/// </summary>
		public string Password
		{
			get
			{
				if (_credentials == null)
					return null;
				else
					return _credentials.Password;
			}
			set
			{
				// Setting a password with no credentials creates an empty NetworkCredential on
				// demand.
				if (_credentials == null)
					_credentials = new NetworkCredential();
				_credentials.Password = value;
			}
		}

		/// <summary>
		/// Gets or sets the port on which the proxy server listens.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException"/>
		public int Port
		{ 
			get
			{
				return _port;
			}
			set
			{
				// 0 and anything above 65535 are rejected. The field default of 21 is only seen
				// through the parameterless constructor.
				if (value < 1 || value > 0xffff)
					throw new ArgumentOutOfRangeException("value");
				
				_port = value;
			}
		}
		   
		/// <summary>
		/// Gets or sets the type of proxy.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException"/>
		public FtpProxyType Type
		{ 
			get
			{
				return _type;
			}
			set
			{
				// Rejects integers cast to FtpProxyType that name no member. The switches in
				// CreateSocket and SetAddress therefore only see defined values.
				if (!Enum.IsDefined(typeof(FtpProxyType),value))
					throw new ArgumentOutOfRangeException("value");
				
				_type = value;
			}
		}

		/// <summary>
		/// Gets or sets name (username) of the user to the proxy server.
		/// </summary>
		public string UserName
		{
			get
			{
				if (_credentials == null)
					return null;
				else
					return _credentials.UserName;
			}
			set
			{
				// Setting a username with no credentials creates an empty NetworkCredential on
				// demand.
				if (_credentials == null)
					_credentials = new NetworkCredential();
				_credentials.UserName = value;
			}
		}
	}
}
