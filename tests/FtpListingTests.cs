using System.IO;
using System.Linq;
using Rebex.Net;
using Xunit;

public class FtpListingTests
{
	[Fact]
	public void GetListShowsFilesAndFoldersWithTheirTypeAndSize()
	{
		string folder = FtpServer.Folder("listing");
		File.WriteAllText(Path.Combine(folder, "data.txt"), "twelve bytes");
		Directory.CreateDirectory(Path.Combine(folder, "inner"));

		using (Ftp ftp = FtpServer.Login("listing"))
		{
			FtpItem[] items = ftp.GetList().Cast<FtpItem>().OrderBy(i => i.Name).ToArray();

			Assert.Equal(new[] { "data.txt", "inner" }, items.Select(i => i.Name));
			Assert.True(items[0].IsFile);
			Assert.Equal(12, items[0].Size);
			Assert.True(items[1].IsDirectory);
		}
	}
}
