/*
 * Opens a TCP tunnel through an HTTP proxy with the CONNECT method, as a chain of asynchronous
 * callbacks. BeginConnect builds the request and either connects to the proxy at once or first
 * resolves its name in Connect0. Connect1 sends the request, Connect2 gathers the first 12
 * response bytes, and Connect3 reads the rest of the header one byte at a time. Each callback
 * either starts the next step or ends the operation with Finish, after SetError on failure.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Rebex.Net
{
	internal class ProxyHttpConnect: ProxyBase
	{
		byte[] receiveBuffer;
		/// <summary>
		/// The full CONNECT request. It is kept in a field because the callbacks use their async
		/// state for other data.
		/// </summary>
		string request;

		public ProxyHttpConnect(Socket socket): base(socket)
		{
			// The first 12 bytes hold the status line prefix. After that only receiveBuffer[0] is
			// used, one header byte at a time.
			receiveBuffer = new byte[16];
		}

		public override IAsyncResult BeginAccept(AsyncCallback callback, object state)
		{
			throw new NotSupportedException(
				Messages.GetString(typeof(ProxySocketStrings), "HttpNotSupported"));
		}

		public override IAsyncResult BeginConnect(IPEndPoint endPoint, AsyncCallback callback, object state)
		{
			return BeginConnect(endPoint.Address.ToString(), endPoint.Port, callback, state);
		}

		/// <summary>
		/// For serverName "srv" and port 8080 the request is "CONNECT srv:8080 HTTP/1.1", then
		/// "Host: srv:8080", an optional Proxy-Authorization line and an empty line, each ending in
		/// CRLF.
		/// </summary>
		public override IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state)
		{
			//
			// Build request
			//

			request =
				"CONNECT " + serverName + ":" + serverPort + " HTTP/1.1\r\n" +
				"Host: " + serverName + ":" + serverPort + "\r\n";

			// Basic credentials are sent only when both the user name and the password are
			// non-empty; "user:password" is ASCII-encoded and then Base64-encoded.
			if (_proxyUserName.Length > 0 && _proxyPassword.Length > 0)
			{
				byte[] pwd = Encoding.ASCII.GetBytes(_proxyUserName + ":" + _proxyPassword);
				request += "Proxy-Authorization: basic " + Convert.ToBase64String(pwd, 0, pwd.Length) + "\r\n";
			}

			request += "\r\n";

			Begin("Connect", callback, state);

			try
			{
				// A proxy host given as an IP literal skips name resolution.
				IPEndPoint ipEndPoint = ProxySocket.ToEndPoint(_proxyHost, _proxyPort);

				if (ipEndPoint != null)
				{
					Socket.BeginConnect(ipEndPoint, new AsyncCallback(Connect1), null);
				}
				else
				{
					Dns.BeginResolve(_proxyHost, new AsyncCallback(Connect0), null);
				}

				return _asyncResult;
			}
			catch (Exception e)
			{
				// Failures while starting are thrown to the caller through CancelBegin rather than
				// reported through the async result.
				throw CancelBegin(e);
			}
		}

		public override IAsyncResult BeginListen(ProxyBase controlSocket, AsyncCallback callback, object state)
		{
			throw new NotSupportedException(
				Messages.GetString(typeof(ProxySocketStrings), "HttpNotSupported"));
		}


		private void Connect0(IAsyncResult result)
		{
			try
			{
				IPHostEntry entry;
				try
				{
					entry = Dns.EndResolve(result);
				}
				catch (SocketException e)
				{
					SetError(
						new ProxySocketException(
							Messages.GetString(typeof(ProxySocketStrings), "ResolveFailed"),
							ProxySocketExceptionStatus.ProxyNameResolutionFailure,
							e));
					Finish();
					return;
				}

				// Only the first resolved address is tried; an empty address list throws here and
				// is reported by the outer catch.
				IPEndPoint endPoint = new IPEndPoint(entry.AddressList[0], _proxyPort);


				Socket.BeginConnect(endPoint, new AsyncCallback(Connect1), null);
			}
			catch (Exception e)
			{
				SetError(e);
				Finish();
			}
		}

		private void Connect1(IAsyncResult result)
		{
			// check connect result
			try
			{
				Socket.EndConnect(result);
			}
			catch (Exception e)
			{
				SetError(new ProxySocketException(e.Message, ProxySocketExceptionStatus.ConnectFailure, e));
				Finish();
				return;
			}

			// connected to the proxy, send request
			try
			{
				byte[] reqData = Encoding.ASCII.GetBytes(request);
				// The null state tells Connect2 that this completion comes from the send.
				Socket.BeginSend(reqData, 0, reqData.Length, SocketFlags.None, new AsyncCallback(Connect2), null);
			}
			catch (Exception e)
			{
				SetError(e);
				Finish();
			}
		}

		private void Connect2(IAsyncResult result)
		{
			try
			{
				int offset;

				// Connect2 handles both the send completion and its own receive completions, whose
				// state is the byte offset before that receive.
				if (result.AsyncState == null)
				{
					Socket.EndSend(result);
					offset = 0;
				}
				else
				{
					offset = (int)result.AsyncState;
					int received = Socket.EndReceive(result);
					if (received == 0)
						throw new ProxySocketException(
							Messages.GetString(typeof(ProxySocketStrings), "HttpInvalidResponse"),
							ProxySocketExceptionStatus.ConnectionClosed);
					offset += received;
				}

				// Loops until 12 bytes, the length of "HTTP/1.1 200", have arrived; if the first
				// receive returns 5 bytes, the next one asks for 7 at offset 5.
				if (offset < 12)
				{
					Socket.BeginReceive(receiveBuffer, offset, 12 - offset, SocketFlags.None, new AsyncCallback(Connect2), offset);
					return;
				}


				string response = Encoding.ASCII.GetString(receiveBuffer, 0, 12);

				MemoryStream ms = new System.IO.MemoryStream();
				ms.Write(receiveBuffer, 0, 12);

				if (response.Substring(0, 5) != "HTTP/")
					throw new ProxySocketException(
						Messages.GetString(typeof(ProxySocketStrings), "HttpInvalidResponse"),
						ProxySocketExceptionStatus.ServerProtocolViolation);


				// Reading one byte at a time takes nothing past the end of the header from the
				// socket, so later bytes stay for the tunnelled connection.
				Socket.BeginReceive(receiveBuffer, 0, 1, SocketFlags.None, new AsyncCallback(Connect3), ms);
			}
			catch (Exception e)
			{
				SetError(e);
				Finish();
			}
		}

		private void Connect3(IAsyncResult result)
		{
			try
			{
				int c = Socket.EndReceive(result);
				MemoryStream ms = (System.IO.MemoryStream)result.AsyncState;
				ms.Write(receiveBuffer, 0, c);

				if (c == 0 || !Socket.Connected)
					throw new ProxySocketException(
						Messages.GetString(typeof(ProxySocketStrings), "HttpInvalidResponse"),
						ProxySocketExceptionStatus.ConnectionClosed);

				// GetBuffer can be longer than the data, so the length comes from ms.Length; at
				// least 13 bytes are stored, so size - 4 is in range.
				byte[] response = ms.GetBuffer();
				int size = (int)ms.Length;

				if (!(response[size - 4] == 13 && response[size - 3] == 10 && response[size - 2] == 13 && response[size - 1] == 10))
				{
					Socket.BeginReceive(receiveBuffer, 0, 1, SocketFlags.None, new AsyncCallback(Connect3), ms);
					return;
				}

				string strresp = Encoding.ASCII.GetString(response, 0, size);
				int pos;

				//
				// parse http response
				//

				// read result
				pos = strresp.IndexOf("\r\n");

				// The status line must be at least 13 characters long, which also keeps
				// Substring(13, pos - 13) in range.
				if (pos < 13)
					throw new ProxySocketException(
						Messages.GetString(typeof(ProxySocketStrings), "HttpInvalidResponse"),
						ProxySocketExceptionStatus.ServerProtocolViolation);

				// Index 9 is the first digit of the status code, so any 2xx is success. For
				// "HTTP/1.1 407 Proxy Authentication Required", the message gets the reason phrase
				// and "407".
				if (strresp[9] != '2')
				{
					throw new ProxySocketException(
						Messages.GetString(typeof(ProxySocketStrings), "HttpError",
							strresp.Substring(13, pos - 13).Trim(), strresp.Substring(9, 3)),
						ProxySocketExceptionStatus.ProtocolError);
				}

				ms.Close();
				Finish();
			}
			catch (Exception e)
			{
				SetError(e);
				Finish();
			}
		}
	}
}
