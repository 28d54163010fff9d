/*
 * Runs one FTP session from six command-line arguments, and prints the usage line and returns 1
 * when the count differs. It logs in, sets binary mode, prints the current remote folder's items,
 * downloads one file, uploads one file and then disconnects.
 */
using System;
using System.IO;
using Rebex.Net;

namespace FtpExample
{
	/// <summary>
	/// Connects, lists the current folder, downloads one file and uploads one file.
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length != 6)
			{
				Console.WriteLine("usage: FtpExample host port user password remote-file-to-download local-file-to-upload");
				return 1;
			}

			using (Ftp ftp = new Ftp())
			{
				ftp.Connect(args[0], int.Parse(args[1]));
				ftp.Login(args[2], args[3]);
				ftp.SetTransferType(FtpTransferType.Binary);

				foreach (FtpItem item in ftp.GetList())
					Console.WriteLine("{0,-10} {1,10} {2}", item.Type, item.Size, item.Name);

				// The bare file name of the path names the other side's copy, so "pub/a.zip" is
				// saved as "a.zip" in the working folder; the return value is the byte count
				// moved.
				long downloaded = ftp.GetFile(args[4], Path.GetFileName(args[4]));
				Console.WriteLine("downloaded {0} ({1} bytes)", args[4], downloaded);

				long uploaded = ftp.PutFile(args[5], Path.GetFileName(args[5]));
				Console.WriteLine("uploaded {0} ({1} bytes)", args[5], uploaded);

				ftp.Disconnect();
			}
			return 0;
		}
	}
}
