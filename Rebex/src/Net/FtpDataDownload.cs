/*
 * Moves one received chunk per call into the target stream, through WriteInternal when that stream
 * is an FtpStream.
 */
#region Using directives

using System.IO;
using System.Net.Sockets;

#endregion

namespace Rebex.Net
{
	internal class FtpDataDownload : FtpData
	{
		public FtpDataDownload(Ftp ftp, Stream stream)
			: base(ftp, stream, FtpTransferState.Downloading)
		{
		}

		protected override int DoTransfer()
		{
			if (_socket.Available == 0)
			{
				// Poll waits 100 microseconds; a readable socket with nothing available means the
				// server closed the connection, which ends the transfer.
				if (!_socket.Socket.Poll(100, SelectMode.SelectRead))
					return 0;
				if (_socket.Available == 0)
					return -1;
			}

			int len = _socket.Receive(_array);
			if (len == 0)
				return 0;

			if (_ftpStream == null)
			{
				_stream.Write(_array, 0, len);
				return len;
			}

			_ftpStream.WriteInternal(_array, 0, len);
			return len;
		}
	}
}
