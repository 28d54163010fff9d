/*
 * Holds fixed English message texts for the proxy socket errors, assigned once in the static
 * constructor. Callers refer to them by string, as in
 * Messages.GetString(typeof(ProxySocketStrings), "HttpError"), so a field rename has to be
 * repeated at each such call.
 */
namespace Rebex.Net
{
	internal class ProxySocketStrings
	{
		public static readonly string NotConnected;
		public static readonly string ControlSocketNotConnected;
		public static readonly string AlreadyConnected;
		public static readonly string InvalidOperation;
		public static readonly string ResolveFailed;
		public static readonly string DemoExpired;
		public static readonly string Socks4RequestFailed;
		public static readonly string Socks5GeneralFailure;
		public static readonly string Socks5ConnectionNotAllowed;
		public static readonly string Socks5NetworkUnreachable;
		public static readonly string Socks5HostUnreachable;
		public static readonly string Socks5ConnectionRefused;
		public static readonly string Socks5TtlExpired;
		public static readonly string Socks5CommandNotSupported;
		public static readonly string Socks5AddressTypeNotSupported;
		public static readonly string Socks5UnknownError;
		public static readonly string Socks5DomainResponseInsteadIp;
		public static readonly string Socks5NewIpResponse;
		public static readonly string Socks5UnknownAddressType;
		public static readonly string Socks5InvalidResponse;
		public static readonly string Socks5AuthenticationFailed;
		public static readonly string Socks5NoAcceptableMethods;
		public static readonly string Socks5NotSupported;

		public static readonly string HttpNotSupported;
		public static readonly string HttpInvalidResponse;
		public static readonly string HttpError;

		static ProxySocketStrings()
		{
			NotConnected = "Socket is not connected.";
			ControlSocketNotConnected = "Control socket is not connected.";
			AlreadyConnected = "Socket is already connected.";
			InvalidOperation = "Operation is not allowed in the current state.";
			// Used for name-resolution failures in both ProxyHttpConnect and ProxyNone.
			ResolveFailed = "Unable to resolve hostname.";
			DemoExpired = "Trial version of Rebex ProxySocket for .NET has expired. Please consider registering at http://www.vendor.example/.";
			// One placeholder, {0}, for the failure code.
			Socks4RequestFailed = "Socks4 request failed with code {0}.";

			Socks5GeneralFailure = "General server failure.";
			Socks5ConnectionNotAllowed = "Connection not allowed by ruleset.";
			Socks5NetworkUnreachable = "Network unreachable.";
			Socks5HostUnreachable = "Host unreachable.";
			Socks5ConnectionRefused = "Connection refused.";
			Socks5TtlExpired = "TTL expired.";
			Socks5CommandNotSupported = "Command not supported.";
			Socks5AddressTypeNotSupported = "Address type not supported.";
			Socks5UnknownError = "Unknown error.";
			Socks5DomainResponseInsteadIp = "Server returned domain name, but IPv4 address was expected.";
			Socks5NewIpResponse = "Server returned IPv6 address, which is not supported yet.";
			Socks5UnknownAddressType = "Unknown address type.";
			Socks5InvalidResponse = "Invalid Socks5 response.";
			Socks5AuthenticationFailed = "Authentication failed.";
			Socks5NoAcceptableMethods = "No acceptable authentication method found.";
			Socks5NotSupported = "Socks5 not supported by the Socks server.";

			// Thrown by ProxyHttpConnect from BeginAccept and BeginListen.
			HttpNotSupported = "This method is not supported by a HTTP proxy.";
			// Used by ProxyHttpConnect when a response does not start with "HTTP/", has a short
			// status line, or ends early because the connection closed.
			HttpInvalidResponse = "Invalid HTTP response.";
			// ProxyHttpConnect passes the reason phrase as {0} and the three-digit status as {1},
			// which gives, for example, "Error 407 returned by a HTTP proxy (Proxy Authentication
			// Required)."
			HttpError = "Error {1} returned by a HTTP proxy ({0}).";
		}
	}
}
