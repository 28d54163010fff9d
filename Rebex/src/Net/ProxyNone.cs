/*
 * Connects, accepts and listens directly on the wrapped socket, with no proxy. Each operation
 * starts with Begin and ends with Finish, after SetError on failure. Accept and listen complete
 * before their Begin method returns. Connect finishes in Connect1, which is reached through name
 * resolution in Connect0 when a host name is given.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Rebex.Net
{
	internal class ProxyNone : ProxyBase
	{
		public ProxyNone(Socket s)
			: base(s)
		{
		}

		public override IAsyncResult BeginAccept(AsyncCallback callback, object state)
		{
			Begin("Accept", callback, state);

			try
			{
				Socket acceptSocket = Socket;
				// Accept blocks until a client arrives; the accepted socket replaces the listening
				// one, which is then closed.
				SetSocket(acceptSocket.Accept());
				acceptSocket.Close();
			}
			catch (Exception e)
			{
				SetError(e);
			}
			finally
			{
				Finish();
			}
			return _asyncResult;
		}

		public override IAsyncResult BeginConnect(IPEndPoint endPoint, AsyncCallback callback, object state)
		{
			Begin("Connect", callback, state);
			Socket.BeginConnect(endPoint, new AsyncCallback(Connect1), null);
			return _asyncResult;
		}

		public override IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state)
		{
			Begin("Connect", callback, state);
			// The port travels to Connect0 as the async state.
			Dns.BeginResolve(serverName, new AsyncCallback(Connect0), serverPort);
			return _asyncResult;
		}

		public override IAsyncResult BeginListen(ProxyBase controlSocket, AsyncCallback callback, object state)
		{
			Begin("Listen", callback, state);

			try
			{
				// Port 0 lets the system pick a free port on the control connection's local
				// address; the result holds the bound endpoint, so the caller learns that port.
				IPEndPoint ep = new IPEndPoint(
					((IPEndPoint)controlSocket.Socket.LocalEndPoint).Address,
					0);
				Socket.Bind(ep);
				Socket.Listen(0);
				_asyncResult.SetResult(Socket.LocalEndPoint);
			}
			catch (Exception e)
			{
				SetError(e);
			}
			finally
			{
				Finish();
			}

			return _asyncResult;
		}

		private void Connect0(IAsyncResult result)
		{
			try
			{
				// Port is stored in AsyncState.
				int port = (int)result.AsyncState;

				IPHostEntry remoteHostEntry;
				try
				{
					remoteHostEntry = Dns.EndResolve(result);
				}
				catch (SocketException e)
				{
					SetError(
						new ProxySocketException(
							Messages.GetString(typeof(ProxySocketStrings), "ResolveFailed"),
							ProxySocketExceptionStatus.NameResolutionFailure, e));
					Finish();
					return;
				}

				// Only the first resolved address is tried.
				IPEndPoint endPoint = new IPEndPoint(remoteHostEntry.AddressList[0], port);

				Socket.BeginConnect(endPoint, new AsyncCallback(Connect1), null);
			}
			catch (Exception e)
			{
				SetError(e);
				Finish();
			}
		}

		private void Connect1(IAsyncResult asyncResult)
		{
			try
			{
				Socket.EndConnect(asyncResult);
			}
			catch (Exception e)
			{
				SetError(new ProxySocketException(e.Message, ProxySocketExceptionStatus.ConnectFailure, e));
			}
			finally
			{
				Finish();
			}
		}
	}
}
