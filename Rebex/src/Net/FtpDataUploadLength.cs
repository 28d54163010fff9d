/*
 * Uploads at most a given number of bytes from the source, in chunks of up to 4096, and ends early
 * if the source runs out.
 */
#region Using directives

using System.IO;
using System.Net.Sockets;

#endregion

namespace Rebex.Net
{
	internal class FtpDataUploadLength : FtpData
	{
		/// <summary>
		/// Bytes still to send; for example, 10000 goes out as 4096, 4096 and 1808, and the next
		/// call returns -1.
		/// </summary>
		private long _length;

		public FtpDataUploadLength(Ftp ftp, Stream stream, long length)
			: base(ftp, stream, FtpTransferState.Uploading)
		{
			_length = length;
		}

		protected override int DoTransfer()
		{
			if (_length == 0)
				return -1;

			int readlen;

			if (_length > UploadBufferLength)
			{
				readlen = UploadBufferLength;
			}
			else
			{
				readlen = (int) _length;
			}

			if (_ftpStream == null)
			{
				readlen = _stream.Read(_array, 0, readlen);
			}
			else
			{
				readlen = _ftpStream.ReadInternal(_array, 0, readlen);
			}
			if (readlen == 0)
				return -1;

			_length -= readlen;
			_socket.Send(_array, readlen, SocketFlags.None);
			return readlen;
		}
	}
}
