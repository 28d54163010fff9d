#region Using directives

using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

#endregion

namespace Rebex.Net
{
	/// <summary>
	/// FTP control channel encapsulation
	/// </summary>
	internal class FtpControl : IDisposable
	{
		/// <summary>
		/// Upper bound, in decoded characters, on unparsed reply text held at once; ReadLine throws
		/// ReplyTooLong once the buffer grows past it.
		/// </summary>
		private const int MaxResponseLength = 64 * 1024;
		private const int ResponseBufferLength = 4096;
		private static readonly byte[] _abort = {0xff, 0xf4, 0xff, 0xf2, 0x41, 0x42, 0x4f, 0x52, 0x0d, 0x0a};

		private byte[] _array;
		private string _buffer;
		private string _codeText;
		private Decoder _decoder;
		private Encoding _decoderEncoding;
		private Ftp _ftp;
		private int _lastPoll;
		private int _offset;
		private string _raw;
		private FtpResponse _response;
		private ProxySocket _socket;
		private int _step;

		/// <summary>
		/// Opens a new control channel
		/// </summary>
		public FtpControl(Ftp ftp, string serverName, int serverPort)
		{
			_ftp = null;
			_socket = null;
			_raw = null;
			_offset = 0;
			_codeText = null;
			_step = 0;

			_array = new byte[ResponseBufferLength];
			_buffer = "";
			_response = new FtpResponse();

			_lastPoll = 0;

			_socket = ftp.ActiveProxy.CreateSocket();
			_ftp = ftp;

			string connectHost;
			int connectPort;

			// The three FTP-level proxy types are reached by connecting to the proxy itself; for
			// every other type the socket is given the target server.
			switch (ftp.ActiveProxy.Type)
			{
				case FtpProxyType.FtpSite:
				case FtpProxyType.FtpUser:
				case FtpProxyType.FtpOpen:
					connectHost = ftp.ActiveProxy.Host;
					connectPort = ftp.ActiveProxy.Port;
					break;
				default:
					connectHost = serverName;
					connectPort = serverPort;
					break;
			}

			IAsyncResult ar = _socket.BeginConnect(connectHost, connectPort, null, null);
			try
			{
				ftp.WaitForCompletion(ar);
				_socket.EndConnect(ar);
			}
			catch (Exception e)
			{
				_socket.Close();
				throw e;
			}
		}

		/// <summary>
		/// Sends ABOR command (aborting current command)
		/// </summary>
		public void Abort(bool proxy)
		{
			// Without a proxy, the first 4 bytes go as urgent out-of-band data and the remaining 6
			// in-band; through a proxy only the 6 in-band bytes are sent.
			if (!proxy)
			{
				// RFC 959 aborting
				_socket.Send(_abort, 0, 4, SocketFlags.OutOfBand);
				_socket.Send(_abort, 4, 6, SocketFlags.None);
			}
			else // proxy
			{
				// proxy aborting
				_socket.Send(_abort, 4, 6, SocketFlags.None);
			}
		}

		/// <summary>
		/// Disconnects control channel
		/// </summary>
		public void Dispose()
		{
			// A null socket marks the channel as already disposed, so calling Dispose twice is
			// harmless.
			if (_socket == null)
				return;

			_socket.Close();
			_socket = null;
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Flushes all response messages from the channel buffer
		/// </summary>
		public void Flush()
		{
			while (_socket.Available > 0)
			{
				int count = _socket.Receive(_array);
				_ftp.ReportResponseRead(_ftp.Encoding.GetString(_array, 0, count));
			}
		}

		/// <summary>
		/// Gets partially filled response
		/// </summary>
		public FtpResponse GetPartialResponse()
		{
			return _response;
		}

		/// <summary>
		/// Gets the local endpoint
		/// </summary>
		public IPEndPoint LocalEndPoint
		{
			get { return _socket.LocalEndPoint; }
		}

		/// <summary>
		/// Reads response
		/// </summary>
		public FtpResponse Read()
		{
			// this read function is pretty tricky
			// 0: reset state
			// 1: reads raw response and checks
			//		<200><space> = response is complete
			//		<200><dash> = goto step2
			// 2: reads until "\r\n<code><space>" is fount => response is complete

			if (_step == 0)
			{
				_raw = "";
				_offset = 0;
				_codeText = null;
				_response.Reset();
			}

			while (true)
			{
				if (!ReadLine(ref _raw))
					return null;

				if (_step == 1)
				{
					// A first line needs a 3-digit code plus a separator, so a line break before
					// index 4 is invalid. Example: "220 Ready\r\n" gives offset 9 and raw[3] == '
					// ', so the reply is complete.
					_offset = _raw.IndexOf("\r\n");
					if (_offset < 4)
						throw new FtpException(Messages.GetString(typeof(FtpStrings), "InvalidResponse"), FtpExceptionStatus.ServerProtocolViolation);
					_response.SetMessage(_raw, _offset);

					switch (_raw[3])
					{
						case ' ':
							_step = 0;
							return _response;
						case '-':
							// Multi-line reply: it ends at a line that starts with the same code
							// followed by a space. For "230-Hi\r\n...\r\n230 Done\r\n" the marker
							// is "\r\n230 ".
							_codeText = "\r\n" + _response.Code + " ";
							_step = 2;
							break;
						default:
							throw new FtpException(Messages.GetString(typeof(FtpStrings), "InvalidResponse"), FtpExceptionStatus.ServerProtocolViolation);
					}
				}
				// Runs in the same pass that switched to step 2, so a multi-line reply that
				// arrived whole is finished at once. The search starts at _offset, so the first
				// line's own break is skipped.
				if (_step == 2)
				{
					int index = _raw.IndexOf(_codeText, _offset);
					if (index >= 0)
					{
						_step = 0;
						// index points at the line break before the final line; index + 2 is where
						// that final line starts.
						_response.SetRaw(_raw, index + 2);
						return _response;
					}
				}
			}
		}

		/// <summary>
		/// Adds complete response lines to the raw response buffer.
		/// </summary>
		/// <param name="response">Response string. New lines are appended.</param>
		/// <returns>False if no more data is available and answer is not completed yet, true otherwise (positive or negative answer).</returns>
		private bool ReadLine(ref string response)
		{
			// cycle to collect the chopped answers
			do
			{
				// if there is at least one complete line in the buffer, add it to the raw response
				if (_buffer.Length > 0)
				{
					int pos = _buffer.IndexOf("\r\n");
					if (pos >= 0)
					{
						string line = _buffer.Substring(0, pos);
						_ftp.ReportResponseRead(line);
						response += line + "\r\n";
						_buffer = _buffer.Substring(pos + 2);
						// The first complete line moves the parser from reset to step 1.
						if (_step == 0)
							_step = 1;
						return true;
					}
				}

				int available = _socket.Available;
				if (available == 0)
				{
					// Subtracting TickCount values stays correct when the counter wraps, because
					// int arithmetic is unchecked by default.
					int tick = Environment.TickCount;
					if (tick - _lastPoll < 1000) // do not poll socket too often
						return false;
					_lastPoll = tick;

					// there is no more data available yet, so poll the socket as it says _Available may not always be 100% correct
					if (!_socket.Socket.Poll(100, SelectMode.SelectRead))
						return false;

					// poll OK, maybe something came, maybe the the socket was closed -> read it again
					available = _socket.Available;

					// poll says bytes are avaiable, but there are no bytes after all... socket must be closed
					if (available == 0)
						throw new FtpException(Messages.GetString(typeof(FtpStrings), "ConnectionClosed"), FtpExceptionStatus.ConnectionClosed);
				}

				// load whatever is available and add it to the buffer; the decoder keeps a character
				// split between two receives until its last bytes come
				if (_decoderEncoding != _ftp.Encoding)
				{
					_decoderEncoding = _ftp.Encoding;
					_decoder = _decoderEncoding.GetDecoder();
				}
				available = _socket.Receive(_array);
				char[] chars = new char[_decoder.GetCharCount(_array, 0, available)];
				_buffer += new string(chars, 0, _decoder.GetChars(_array, 0, available, chars, 0));
			} while (_buffer.Length <= MaxResponseLength);

			throw new FtpException(Messages.GetString(typeof(FtpStrings), "ReplyTooLong"), FtpExceptionStatus.ServerProtocolViolation);
		}

		/// <summary>
		/// Resets control channel communication buffers
		/// </summary>
		public void Reset()
		{
			_step = 0;
			_response.Reset();
		}

		/// <summary>
		/// Gets internal control channel socket
		/// </summary>
		public ProxySocket ControlSocket
		{
			get { return _socket; }
		}

		/// <summary>
		/// Gets remote endpoint
		/// </summary>
		public IPEndPoint RemoteEndPoint
		{
			get { return _socket.RemoteEndPoint; }
		}

		/// <summary>
		/// Gets current response parsing step (0, 1, 2)
		/// </summary>
		public int Step
		{
			get { return _step; }
		}

		/// <summary>
		/// Sends command to the server
		/// </summary>
		public void Write(byte[] command)
		{
			// Stale, unread replies are discarded before sending, so they cannot be taken as the
			// answer to this command.
			Flush();
			_socket.Send(command);
		}
	}
}
