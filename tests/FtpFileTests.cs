/*
 * Tests Ftp's folder and file commands against the test server, and checks each result both over
 * FTP and in the server's local folder. It covers making, entering, renaming across folders and
 * removing, and reading a file's length and UTC modification time.
 */
using System;
using System.IO;
using Rebex.Net;
using Xunit;

public class FtpFileTests
{
	[Fact]
	public void DirectoriesAndFilesAreMadeMovedAndRemoved()
	{
		string folder = FtpServer.Folder("files");
		File.WriteAllText(Path.Combine(folder, "old.txt"), "x");

		using (Ftp ftp = FtpServer.Login("files"))
		{
			// CreateDirectory returns the new folder's absolute path, resolved against the current
			// folder.
			Assert.Equal("/files/made", ftp.CreateDirectory("made"));
			Assert.True(ftp.DirectoryExists("made"));
			Assert.False(ftp.FileExists("made"));

			ftp.ChangeDirectory("made");
			ftp.ChangeDirectory(".");
			Assert.Equal("/files/made", ftp.GetCurrentDirectory());
			ftp.ChangeDirectory("..");
			Assert.Equal("/files", ftp.GetCurrentDirectory());

			ftp.Rename("old.txt", "made/new.txt");
			Assert.False(ftp.FileExists("old.txt"));
			Assert.True(File.Exists(Path.Combine(folder, "made", "new.txt")));

			ftp.DeleteFile("made/new.txt");
			ftp.RemoveDirectory("made");
			Assert.False(ftp.DirectoryExists("made"));
			Assert.False(Directory.Exists(Path.Combine(folder, "made")));
		}
	}

	[Fact]
	public void FileLengthAndModifiedTimeComeFromSizeAndMdtm()
	{
		string folder = FtpServer.Folder("facts");
		string path = Path.Combine(folder, "seven.bin");
		File.WriteAllBytes(path, new byte[7]);
		DateTime modified = new DateTime(2024, 3, 5, 6, 7, 8, DateTimeKind.Utc);
		// The time is set in UTC, and the value read back must equal it with Kind Utc, so no
		// conversion to local time may happen on the way.
		File.SetLastWriteTimeUtc(path, modified);

		using (Ftp ftp = FtpServer.Login("facts"))
		{
			Assert.Equal(7, ftp.GetFileLength("seven.bin"));
			DateTime time = ftp.GetFileDateTime("seven.bin");
			Assert.Equal(modified, time);
			Assert.Equal(DateTimeKind.Utc, time.Kind);
		}
	}
}
