/*
 * Sends the source stream to the data channel in chunks of at most 4096 bytes until a read returns
 * nothing.
 */
#region Using directives

using System.IO;
using System.Net.Sockets;

#endregion

namespace Rebex.Net
{
	internal class FtpDataUpload : FtpData
	{
		public FtpDataUpload(Ftp ftp, Stream stream)
			: base(ftp, stream, FtpTransferState.Uploading)
		{
		}

		protected override int DoTransfer()
		{
			int len;

			if (_ftpStream == null)
			{
				len = _stream.Read(_array, 0, UploadBufferLength);
			}
			else
			{
				len = _ftpStream.ReadInternal(_array, 0, UploadBufferLength);
			}
			// The end of the source ends the transfer, so the base closes the send side.
			if (len == 0)
				return -1;

			_socket.Send(_array, len, SocketFlags.None);
			return len;
		}
	}
}
