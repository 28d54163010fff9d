/*
 * Tests how Ftp lists a folder. It checks GetList's items with their type, size, time and symlink
 * target, the name list with and without a wildcard, and the raw listing lines. It also checks
 * FtpItem.Parse on Unix-style and DOS-style lines, and a static ItemParse handler that replaces
 * each parsed item.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Rebex.Net;
using Xunit;

public class FtpListingTests
{
	[Fact]
	public void GetListShowsFilesFoldersAndSymlinksWithTheirTypeAndSize()
	{
		string folder = FtpServer.Folder("listing");
		File.WriteAllText(Path.Combine(folder, "data.txt"), "twelve bytes");
		Directory.CreateDirectory(Path.Combine(folder, "inner"));
		// The link is made with the system ln command, so this test needs a Unix host.
		Process.Start("ln", "-s data.txt " + Path.Combine(folder, "link")).WaitForExit();

		using (Ftp ftp = FtpServer.Login("listing"))
		{
			FtpItem[] items = ftp.GetList().Cast<FtpItem>().OrderBy(i => i.Name).ToArray();

			Assert.Equal(new[] { "data.txt", "inner", "link" }, items.Select(i => i.Name));
			Assert.True(items[0].IsFile);
			Assert.Equal(12, items[0].Size);
			// Only the date is compared, taken in UTC, so differences in the time of day do not
			// matter.
			Assert.Equal(DateTime.UtcNow.Date, items[0].Modified.Date); // the stand-in lists UTC times
			Assert.True(items[1].IsDirectory);
			Assert.True(items[2].IsSymlink);
			Assert.Equal("data.txt", items[2].SymlinkPath);
		}
	}

	[Fact]
	public void NameListAndRawListGiveOneLinePerEntryAndMatchWildcards()
	{
		string folder = FtpServer.Folder("names");
		File.WriteAllText(Path.Combine(folder, "a.lsp"), "");
		File.WriteAllText(Path.Combine(folder, "b.lsp"), "");
		File.WriteAllText(Path.Combine(folder, "c.txt"), "");

		using (Ftp ftp = FtpServer.Login("names"))
		{
			Assert.Equal(new[] { "a.lsp", "b.lsp", "c.txt" }, ftp.GetNameList().OrderBy(n => n));
			Assert.Equal(new[] { "a.lsp", "b.lsp" }, ftp.GetNameList("*.lsp"));
			string[] raw = ftp.GetRawList();
			Assert.Equal(3, raw.Length);
			// Raw lines are the server's unparsed text, each starting here with a regular file's
			// permission bits.
			Assert.All(raw, line => Assert.StartsWith("-rw", line));
		}
	}

	[Fact]
	public void ParseReadsUnixAndDosLinesAndSkipsOthers()
	{
		FtpItem unix = FtpItem.Parse("-rw-r--r--   1 owner    group        1234 Jan 02  2024 my file.txt");
		Assert.Equal("my file.txt", unix.Name);
		Assert.Equal(1234, unix.Size);
		// A Unix line that shows a year carries no time, so the time is midnight, and the name
		// keeps its inner space.
		Assert.Equal(new DateTime(2024, 1, 2), unix.Modified);

		FtpItem dosFolder = FtpItem.Parse("12-13-26  10:10AM       <DIR>          Media Files");
		Assert.True(dosFolder.IsDirectory);
		Assert.Equal("Media Files", dosFolder.Name);
		// DOS lines are month-day-year with a two-digit year: 26 lands in the 2000s and 99 in the
		// 1900s below, and 10:10AM becomes 10:10.
		Assert.Equal(new DateTime(2026, 12, 13, 10, 10, 0), dosFolder.Modified);

		FtpItem dosFile = FtpItem.Parse("01-31-99  12:05PM                 4096 old.bin");
		Assert.True(dosFile.IsFile);
		Assert.Equal(4096, dosFile.Size);
		Assert.Equal(new DateTime(1999, 1, 31, 12, 5, 0), dosFile.Modified);

		// A line that fits neither format, such as the "total" header, gives null.
		Assert.Null(FtpItem.Parse("total 8"));
	}

	[Fact]
	public void ItemParseHandlerReplacesTheParsedItem()
	{
		string folder = FtpServer.Folder("custom");
		File.WriteAllText(Path.Combine(folder, "one.txt"), "1");

		FtpItemParseEventHandler handler = delegate(object sender, FtpItemParseEventArgs e)
		{
			e.Item = new FtpItem("seen:" + e.Item.Name, 99, FtpItemType.File);
		};
		// ItemParse is static, so the handler affects every Ftp; it is removed in finally so that
		// other tests see normal parsing.
		FtpItem.ItemParse += handler;
		try
		{
			using (Ftp ftp = FtpServer.Login("custom"))
			{
				FtpItem item = ftp.GetList().Cast<FtpItem>().Single();
				Assert.Equal("seen:one.txt", item.Name);
				Assert.Equal(99, item.Size);
			}
		}
		finally
		{
			FtpItem.ItemParse -= handler;
		}
	}
}
