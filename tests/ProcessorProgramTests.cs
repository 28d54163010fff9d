/*
 * Checks how Processor.LoadLSP imports a program into root. Media are copied under Image, Sound
 * and ImageFileItem with the owner prefix, and the saved program is rewritten to those relative
 * paths. The static tables lsps, lsp_pages and mediafileuse are filled. Further tests cover the
 * LoadLSP overload that fills a file list, and UnicodeConvert.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using NetManager;
using Xunit;

public class ProcessorProgramTests
{
	[Fact]
	public void ImportCopiesTheMediaUnderRootWithTheOwnerPrefixAndRewritesTheProgram()
	{
		string source = FtpServer.Folder("program-source");
		string root = FtpServer.Folder("program-root") + "/";
		string lsp = Programs.Make(source, "show.lsp", "pic.jpg");
		Programs.Reset("grp", root);

		Processor.LoadLSP(lsp, true);

		Assert.Equal("picture pic.jpg", File.ReadAllText(root + "ImageFileItem/grp_pic.jpg"));
		Assert.Equal("background", File.ReadAllText(root + "Image/grp_bg.png"));
		Assert.Equal("sound", File.ReadAllText(root + "Sound/grp_music.mp3"));

		XmlDocument saved = new XmlDocument();
		saved.Load(root + "show.lsp");
		Assert.Equal("Image\\grp_bg.png", saved.SelectSingleNode("LED/Pages/Page/BgImage").InnerText);
		Assert.Equal("Sound\\grp_music.mp3", saved.SelectSingleNode("LED/Pages/Page/BgSounds/string").InnerText);
		Assert.Equal("ImageFileItem\\grp_pic.jpg", saved.SelectSingleNode("//FileName").InnerText);

		string[] media = { root + "Image/grp_bg.png", root + "Sound/grp_music.mp3", root + "ImageFileItem/grp_pic.jpg" };
		// lsps holds each medium's full path in page order: background, sound, then picture.
		Assert.Equal(media.Select(Path.GetFullPath), Processor.lsps["show.lsp"].Select(f => f.FullName));
		Assert.Equal(new[] { "first", "second" }, Processor.lsp_pages["show.lsp"]);
		// After a single import each medium counts one use.
		Assert.All(media, m => Assert.Equal(1, Processor.mediafileuse[Path.GetFullPath(m)]));

		// Loading the imported program again from root counts each medium twice; releasing it
		// once brings the counts back.
		Processor.SetRoot(root, true);
		Assert.Equal(2, Processor.mediafileuse[Path.GetFullPath(media[0])]);
		Processor.MediaFileUsed("show.lsp", false);
		Processor.MediaFileUsed("show.lsp", false);
		Assert.Empty(Processor.mediafileuse);
	}

	[Fact]
	public void PlainLoadListsEachMediumOnceAndPointsTheProgramAtRoot()
	{
		string source = FtpServer.Folder("plain-source");
		string root = FtpServer.Folder("plain-root") + "/";
		Programs.Reset("grp", root);
		string lsp = Programs.Make(source, "show.lsp", "a.jpg", "b.jpg", "a.jpg");

		List<string> files = new List<string>();
		Processor.LoadLSP(lsp, files, true);

		// a.jpg appears twice in the program but only once in the list. Paths are relative, with
		// backslashes and no owner prefix.
		Assert.Equal(new[] { "Image\\bg.png", "Sound\\music.mp3", "ImageFileItem\\a.jpg", "ImageFileItem\\b.jpg" }, files);
		XmlDocument saved = new XmlDocument();
		saved.Load(root + "show.lsp");
		// Here the saved program holds the path under root, not a relative one.
		Assert.Equal(root + "ImageFileItem\\b.jpg", saved.SelectNodes("//FileName")[1].InnerText);
	}

	[Fact]
	public void UnicodeConvertGivesTheSameText()
	{
		Processor processor = new Processor("led", "127.0.0.1", 1);
		// Mixed Chinese, Latin letters and digits come back unchanged.
		Assert.Equal("节目 update 1", processor.UnicodeConvert("节目 update 1"));
	}
}
