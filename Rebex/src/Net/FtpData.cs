/*
 * Base for one data-channel transfer. The constructor takes a socket from the session's active
 * proxy. The caller then opens the link with Connect, or with Listen followed by Accept, each
 * blocking through the session's WaitForCompletion. After that the caller calls Transfer
 * repeatedly. Subclasses implement DoTransfer to move one chunk, and Transfer keeps the running
 * byte count and tears the socket down once the chunk step reports the end.
 */
#region Using directives

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

#endregion

namespace Rebex.Net
{
	internal abstract class FtpData : IDisposable
	{
		protected byte[] _array;
		private bool _disposed;
		private Ftp _ftp;
		protected FtpStream _ftpStream;
		private long _length;
		protected ProxySocket _socket;
		private FtpTransferState _state;
		protected Stream _stream;
		/// <summary>
		/// Set only after Connect or Accept succeeds and cleared when the transfer ends; Transfer
		/// returns -1 while it is false.
		/// </summary>
		private bool _transfer;

		protected const int DownloadBufferLength = 65536;
		protected const int UploadBufferLength = 4096;

		/// <summary>
		/// Performs a blocking accept
		/// </summary>
		public void Accept()
		{
			IAsyncResult ar = _socket.BeginAccept(null, null);
			try
			{
				_ftp.WaitForCompletion(ar);
				_socket.EndAccept(ar);
				_transfer = true;
			}
			catch (Exception e)
			{
				_socket.Close();
				throw e;
			}
		}

		/// <summary>
		/// Peforms a blocking connection attempt
		/// </summary>
		public void Connect(IPEndPoint remote)
		{
			IAsyncResult ar = _socket.BeginConnect(remote, null, null);
			try
			{
				_ftp.WaitForCompletion(ar);
				_socket.EndConnect(ar);
				_transfer = true;
			}
			catch (ProxySocketException e)
			{
				_socket.Close();
				throw new FtpException(e.Message, e, FtpExceptionStatus.ConnectFailure);
			}
			catch (Exception e)
			{
				_socket.Close();
				throw e;
			}
		}

		/// <summary>
		/// Returns the bytes moved by this call, 0 when nothing is ready yet, or a negative value
		/// when the transfer is over.
		/// </summary>
		protected abstract int DoTransfer();

		/// <summary>
		/// Disposes all used resources.
		/// </summary>
		public void Dispose()
		{
			if (_disposed)
				return;

			if (_socket != null)
			{
				_socket.Close();
				_socket = null;
			}

			_disposed = true;
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Listens to the incoming PORT connection
		/// </summary>
		public IPEndPoint Listen(ProxySocket controlSocket)
		{
			// Does not set _transfer, so Accept must follow before Transfer moves any data.
			IAsyncResult ar = _socket.BeginListen(controlSocket, null, null);
			try
			{
				_ftp.WaitForCompletion(ar);
				return _socket.EndListen(ar);
			}
			catch (ProxySocketException e)
			{
				_socket.Close();
				throw new FtpException(e.Message, e, FtpExceptionStatus.ConnectFailure);
			}
			catch (Exception e)
			{
				_socket.Close();
				throw e;
			}
		}

		/// <summary>
		/// Performs a non-blocking transfer operation
		/// </summary>
		public int Transfer()
		{
			if (!_transfer)
				return -1;

			int transferred = DoTransfer();
			if (transferred == 0)
				return 0;

			if (transferred > 0)
			{
				_length += transferred;
				return transferred;
			}

			// Errors from the send shutdown are ignored so the socket is still closed, and later
			// Transfer calls return -1 without touching it.
			try
			{
				_socket.Shutdown(SocketShutdown.Send);
			}
			catch
			{
			}

			_socket.Close();
			_socket = null;
			_transfer = false;
			return -1;
		}

		/// <summary>
		/// Gets total transferred length
		/// </summary>
		public long Length
		{
			get { return _length; }
		}

		/// <summary>
		/// Gets transfer state
		/// </summary>
		public FtpTransferState State
		{
			get { return _state; }
		}

		public FtpData(Ftp ftp, Stream stream, FtpTransferState state)
		{
			_transfer = false;
			_disposed = false;
			_length = 0;
			_state = FtpTransferState.None;
			_stream = null;
			_ftpStream = null;

			// Sized for downloads; uploads use only the first UploadBufferLength bytes.
			_array = new byte[DownloadBufferLength];

			_ftp = ftp;
			_stream = stream;
			_ftpStream = stream as FtpStream;
			_state = state;

			_socket = ftp.ActiveProxy.CreateSocket();
		}
	}
}
