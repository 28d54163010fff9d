/*
 * Exercises Rebex Ftp transfers against the test FTP server. Each test makes a served folder with
 * FtpServer.Folder, writes files there or locally, and logs in with FtpServer.Login under that
 * folder's name. Remote names are then given relative to that folder, and the bytes on both sides
 * are compared. Downloads go by path, by stream and with remote and local offsets, and GetFiles is
 * run with a mask and with a folder. Uploads go by path, by stream, with offsets, lengths,
 * appends, a server-chosen name and an upload stream, and a last test runs in active mode with
 * ASCII.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Rebex.Net;
using Xunit;

public class FtpTransferTests
{
	/// <summary>
	/// Byte i is the low byte of i * 7. For example, byte 50000 is 350000 mod 256 = 48, so tests
	/// can check single bytes at known offsets.
	/// </summary>
	static byte[] Bytes(int count)
	{
		byte[] data = new byte[count];
		for (int i = 0; i < count; i++)
			data[i] = (byte)(i * 7);
		return data;
	}

	[Fact]
	public void DownloadsToPathsAndStreamsFromOffsetsAndReportsProgress()
	{
		string folder = FtpServer.Folder("down");
		byte[] data = Bytes(200000);
		File.WriteAllBytes(Path.Combine(folder, "big.bin"), data);
		string local = Path.Combine(FtpServer.Folder("down-local"), "big.bin");

		using (Ftp ftp = FtpServer.Login("down"))
		{
			ftp.SetTransferType(FtpTransferType.Binary);
			List<FtpTransferProgressEventArgs> progress = new List<FtpTransferProgressEventArgs>();
			// Every progress event is kept, so the assertion below can look for one that reports
			// all 200000 bytes while in the Downloading state.
			ftp.TransferProgress += delegate(object s, FtpTransferProgressEventArgs e) { progress.Add(e); };

			Assert.Equal(200000, ftp.GetFile("big.bin", local));
			Assert.Equal(data, File.ReadAllBytes(local));
			Assert.Contains(progress, e => e.State == FtpTransferState.Downloading && e.BytesTransfered == 200000);
			// Once GetFile has returned, the transfer state must be back to None.
			Assert.Equal(FtpTransferState.None, ftp.TransferState);

			// Resume: the remote offset skips what is already there.
			MemoryStream rest = new MemoryStream();
			// Offset 50000 of 200000 leaves 150000 bytes, and that is both the return value and
			// the stream length. The first byte received must be data[50000].
			Assert.Equal(150000, ftp.GetFile("big.bin", rest, 50000));
			Assert.Equal(data.Length - 50000, rest.Length);
			Assert.Equal(data[50000], rest.ToArray()[0]);

			// The local offset keeps the local file's first bytes.
			File.WriteAllBytes(local, Bytes(10));
			// Remote offset 195000 leaves 5000 bytes, and they are written after the 10 bytes the
			// local file was just cut down to. The file becomes 10 + 5000 = 5010 bytes, and byte
			// 10 holds data[195000].
			ftp.GetFile("big.bin", local, 195000, 10);
			byte[] joined = File.ReadAllBytes(local);
			Assert.Equal(5010, joined.Length);
			Assert.Equal(data[195000], joined[10]);

			// The download stream must give the whole file, and after it is disposed the session
			// must be Ready again.
			using (Stream stream = ftp.GetDownloadStream("big.bin"))
			{
				MemoryStream copy = new MemoryStream();
				stream.CopyTo(copy);
				Assert.Equal(data, copy.ToArray());
			}
			Assert.Equal(FtpState.Ready, ftp.State);
		}
	}

	[Fact]
	public void GetFilesDownloadsEveryMatchingFileIntoAFolder()
	{
		string folder = FtpServer.Folder("many");
		File.WriteAllText(Path.Combine(folder, "one.lsp"), "1");
		File.WriteAllText(Path.Combine(folder, "two.lsp"), "22");
		File.WriteAllText(Path.Combine(folder, "other.txt"), "x");
		string local = FtpServer.Folder("many-local");

		using (Ftp ftp = FtpServer.Login("many"))
		{
			// The mask *.lsp takes one.lsp and two.lsp and leaves other.txt on the server.
			ftp.GetFiles("*.lsp", local);
		}
		// Names are sorted ordinally because Directory.GetFiles promises no order.
		Assert.Equal(new[] { "one.lsp", "two.lsp" }, Directory.GetFiles(local).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
		Assert.Equal("22", File.ReadAllText(Path.Combine(local, "two.lsp")));

		// A folder other than the current one.
		string all = FtpServer.Folder("many-all");
		using (Ftp ftp = FtpServer.Login(""))
		{
			// Logged in at the top, naming a folder copies all of its files, other.txt included.
			ftp.GetFiles("many", all);
		}
		Assert.Equal(new[] { "one.lsp", "other.txt", "two.lsp" }, Directory.GetFiles(all).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
		Assert.Equal("22", File.ReadAllText(Path.Combine(all, "two.lsp")));
	}

	[Fact]
	public void UploadsFromPathsAndStreamsWithOffsetsLengthsAndAppends()
	{
		string folder = FtpServer.Folder("up");
		string local = Path.Combine(FtpServer.Folder("up-local"), "src.bin");
		byte[] data = Bytes(10000);
		File.WriteAllBytes(local, data);

		using (Ftp ftp = FtpServer.Login("up"))
		{
			ftp.SetTransferType(FtpTransferType.Binary);
			// PutFile returns the number of bytes sent, here the whole 10000.
			Assert.Equal(10000, ftp.PutFile(local, "whole.bin"));
			Assert.Equal(data, File.ReadAllBytes(Path.Combine(folder, "whole.bin")));

			Assert.Equal(3, ftp.PutFile(new MemoryStream(Encoding.ASCII.GetBytes("abc")), "s.txt"));
			// 2 bytes from local offset 100, written at remote offset 1.
			Assert.Equal(2, ftp.PutFile(local, "s.txt", 100, 1, 2));
			// The "a" of the earlier "abc" stays, and the two data bytes replace "bc".
			Assert.Equal(new byte[] { (byte)'a', data[100], data[101] }, File.ReadAllBytes(Path.Combine(folder, "s.txt")));
			// STOR replaces the file: only the first byte of the stream goes.
			Assert.Equal(1, ftp.PutFile(new MemoryStream(Encoding.ASCII.GetBytes("XYZ")), "s.txt", 0, 1));

			// "++" and then one byte from local offset 9999 are added after the single "X", which
			// gives the four bytes X, +, +, data[9999].
			ftp.AppendFile(new MemoryStream(Encoding.ASCII.GetBytes("++")), "s.txt");
			ftp.AppendFile(local, "s.txt", 9999, 1);
			byte[] appended = File.ReadAllBytes(Path.Combine(folder, "s.txt"));
			Assert.Equal(new byte[] { (byte)'X', (byte)'+', (byte)'+', data[9999] }, appended);

			// The server picks the name, and the returned name is then looked up in the served
			// folder.
			string unique = ftp.PutUniqueFile(new MemoryStream(Encoding.ASCII.GetBytes("unique")));
			Assert.False(string.IsNullOrEmpty(unique));
			Assert.Equal("unique", File.ReadAllText(Path.Combine(folder, unique)));

			// Writes of 6000 and 4000 bytes make one 10000-byte file. Disposing the stream ends
			// the upload before the bytes are compared.
			using (Stream stream = ftp.GetUploadStream("stream.bin"))
			{
				stream.Write(data, 0, 6000);
				stream.Write(data, 6000, 4000);
			}
			Assert.Equal(data, File.ReadAllBytes(Path.Combine(folder, "stream.bin")));
			Assert.Equal(FtpState.Ready, ftp.State);
		}
	}

	[Fact]
	public void ActiveAndAsciiTransfersMoveTheBytesAsTheyAre()
	{
		string folder = FtpServer.Folder("active");
		byte[] text = Encoding.ASCII.GetBytes("line one\r\nline two\n");

		using (Ftp ftp = FtpServer.Login("active"))
		{
			// With Passive off the transfers use active mode, where the server connects back to
			// the client for data.
			ftp.Passive = false;
			ftp.SetTransferType(FtpTransferType.Ascii);
			Assert.Equal(FtpTransferType.Ascii, ftp.TransferType);
			ftp.PutFile(new MemoryStream(text), "text.txt");
			// The stored file must keep both the \r\n and the bare \n endings byte for byte.
			Assert.Equal(text, File.ReadAllBytes(Path.Combine(folder, "text.txt")));

			ftp.SetTransferType(FtpTransferType.Binary);
			MemoryStream back = new MemoryStream();
			// Read back in binary mode, the file is unchanged.
			ftp.GetFile("text.txt", back);
			Assert.Equal(text, back.ToArray());
			// The folder holds only the one uploaded file.
			Assert.Single(ftp.GetNameList());
		}
	}
}
