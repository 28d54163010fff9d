/*
 * Runs Processor's FTP publishing and fetching against the test server. Each test clears the
 * served root and imports a program from a fresh local folder through Programs and
 * Processor.LoadLSP. It then publishes the program with FtpSendLSP to named targets and fetches it
 * into another local root with FtpGetLsp. Connect hooks each Processor so that the STOR commands
 * and progress texts are recorded, which shows which files went up, in what order, and how far the
 * transfers got.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetManager;
using Rebex.Net;
using Xunit;

/// <summary>
/// Publishing and fetching programs and status files through the FTP server's root. Each test
/// starts from an empty server and empty local roots (outside the server's root).
/// </summary>
public class ProcessorFtpTests : IDisposable
{
	/// <summary>
	/// Each test instance gets its own temporary folder, which Dispose deletes; xUnit makes a new
	/// instance for every test.
	/// </summary>
	readonly string _local = Path.Combine(Path.GetTempPath(), "processor-ftp-" + Guid.NewGuid().ToString("N"));
	readonly List<string> _stored = new List<string>();
	readonly List<string> _progress = new List<string>();
	/// <summary>
	/// Holds the highest value reported by progress calls that carry no text.
	/// </summary>
	long _transferred;

	public ProcessorFtpTests()
	{
		FtpServer.ClearRoot();
		Directory.CreateDirectory(_local);
	}

	public void Dispose()
	{
		Directory.Delete(_local, true);
	}

	string Local(string name)
	{
		string path = Path.Combine(_local, name);
		Directory.CreateDirectory(path);
		// The trailing slash lets callers join names with +, as in publishRoot + "show.lsp".
		return path + "/";
	}

	static string Served(string name)
	{
		return Path.Combine(FtpServer.Root, name);
	}

	/// <summary>
	/// A Processor logged in to the server, noting the files it stores and its progress texts.
	/// </summary>
	Processor Connect()
	{
		Processor processor = new Processor("127.0.0.1", (ushort)FtpServer.Port, FtpServer.User, FtpServer.Password, "UTF-8");
		Assert.True(processor.ftpConnected);
		// Substring(5) drops "STOR ", so _stored holds the bare remote names in the order they
		// were sent.
		processor._ftp.CommandSent += delegate(object s, FtpCommandSentEventArgs e)
		{
			if (e.Command.StartsWith("STOR "))
				_stored.Add(e.Command.Substring(5));
		};
		processor.OnTransfer = delegate(long total, long value, string op)
		{
			_progress.Add(op);
			// The transfers' own progress comes with no text.
			if (op == "")
				_transferred = Math.Max(_transferred, value);
		};
		return processor;
	}

	/// <summary>
	/// Imports the program into a publishing root as owner "grp".
	/// </summary>
	string Import(string root, params string[] images)
	{
		// Programs.Make writes the source program in its own folder, and Reset clears Processor's
		// loaded programs and sets owner and root before LoadLSP imports it.
		string lsp = Programs.Make(Local("source"), "show.lsp", images);
		Programs.Reset("grp", root);
		Processor.LoadLSP(lsp, true);
		return lsp;
	}

	[Fact]
	public void PublishSendsNewAndChangedMediaAndFetchGetsTheProgramAndItsMedia()
	{
		string publishRoot = Local("publish");
		string lsp = Import(publishRoot, "pic.jpg", "other.jpg");
		Processor publisher = Connect();

		publisher.FtpSendLSP("show.lsp", new List<string> { "grp_sub_led1" });
		// The media go first, then the program under the target's name, then grp_refresh.lst.
		Assert.Equal(new[] { "grp_bg.png", "grp_music.mp3", "grp_pic.jpg", "grp_other.jpg", "grp_sub_led1.lsp", "grp_refresh.lst" }, _stored);
		Assert.Equal(File.ReadAllBytes(publishRoot + "show.lsp"), File.ReadAllBytes(Served("grp_sub_led1.lsp")));
		// Pictures land under ImageFileItem with the grp_ prefix and keep the content that
		// Programs.Make wrote.
		Assert.Equal("picture pic.jpg", File.ReadAllText(Served("ImageFileItem/grp_pic.jpg")));
		Assert.Contains(_progress, p => p.StartsWith("发送文件 show.lsp"));

		// Only the changed medium goes again.
		File.WriteAllText(Path.Combine(Path.GetDirectoryName(lsp), "pic.jpg"), "a new picture");
		// Reloading takes in the new content, so the next publish sends only grp_pic.jpg among the
		// media.
		Processor.LoadLSP(lsp, true);
		_stored.Clear();
		publisher.FtpSendLSP("show.lsp", new List<string> { "grp_sub_led1" });
		Assert.Equal(new[] { "grp_pic.jpg", "grp_sub_led1.lsp", "grp_refresh.lst" }, _stored);
		Assert.Equal("a new picture", File.ReadAllText(Served("ImageFileItem/grp_pic.jpg")));

		string fetchRoot = Local("fetch");
		// Root is set before Connect, so the fetcher saves into fetchRoot.
		Processor.SetRoot(fetchRoot, false);
		Processor fetcher = Connect();
		Assert.Equal(fetchRoot + "grp_sub_led1.lsp", fetcher.FtpGetLsp("grp_sub_led1"));
		foreach (string medium in new[] { "Image/grp_bg.png", "Sound/grp_music.mp3", "ImageFileItem/grp_pic.jpg", "ImageFileItem/grp_other.jpg" })
			Assert.Equal(File.ReadAllBytes(publishRoot + medium), File.ReadAllBytes(fetchRoot + medium));
		Assert.Contains(_progress, p => p.Contains("grp_pic.jpg"));
		// The largest textless progress value must reach at least the program's size.
		Assert.True(_transferred >= new FileInfo(publishRoot + "show.lsp").Length);

		// Nothing newer: nothing to fetch.
		Assert.Equal("", fetcher.FtpGetLsp("grp_sub_led1"));
	}

	[Fact]
	public void FetchFallsBackToTheRegionAndThenTheBroadcastProgram()
	{
		string publishRoot = Local("publish");
		Import(publishRoot, "pic.jpg");
		Processor publisher = Connect();
		publisher.FtpSendLSP("show.lsp", new List<string> { "grp_sub_ALL" });

		Processor.SetRoot(Local("fetch"), false);
		Processor fetcher = Connect();
		// Fetching needs no progress handler.
		fetcher.OnTransfer = null;
		// grp_sub_led2 has no program of its own, so it gets the region's grp_sub_ALL.
		// grp_other_led3 has none either, and gets an empty string.
		Assert.EndsWith("grp_sub_ALL.lsp", fetcher.FtpGetLsp("grp_sub_led2"));
		Assert.Equal("", fetcher.FtpGetLsp("grp_other_led3"));

		// A broadcast target first deletes every older program of the owner. (Root is one for
		// the whole program, so it is set again for each side.)
		Processor.SetRoot(publishRoot, false);
		publisher.FtpSendLSP("show.lsp", new List<string> { "grp_ALL" });
		// Publishing to grp_ALL has removed grp_sub_ALL.lsp from the server.
		Assert.False(File.Exists(Served("grp_sub_ALL.lsp")));
		Processor.SetRoot(Local("fetch"), false);
		// grp_other_led3 now gets the broadcast program grp_ALL.
		Assert.EndsWith("grp_ALL.lsp", fetcher.FtpGetLsp("grp_other_led3"));
	}

	[Fact]
	public void AFailedUploadPublishesNothingAndTheNextPublishSendsItAgain()
	{
		Import(Local("publish"), "pic.jpg");
		Processor publisher = Connect();
		// The server refuses to store the picture while a folder has its name.
		Directory.CreateDirectory(Served("ImageFileItem/grp_pic.jpg"));
		publisher.FtpSendLSP("show.lsp", new List<string> { "grp_sub_led1" });
		// The refused upload is reported in a progress text ending in the failure mark.
		Assert.Contains(_progress, p => p.EndsWith("失败。"));
		// Neither the program nor the list of sent media went up, in any folder.
		Assert.Empty(Directory.GetFiles(FtpServer.Root, "grp_*.l??", SearchOption.AllDirectories));
		// bUsed must be false again after the failed publish.
		Assert.False(publisher.bUsed);

		Directory.Delete(Served("ImageFileItem/grp_pic.jpg"));
		// Once the folder is gone, the same publish sends the picture and the program.
		publisher.FtpSendLSP("show.lsp", new List<string> { "grp_sub_led1" });
		Assert.Equal("picture pic.jpg", File.ReadAllText(Served("ImageFileItem/grp_pic.jpg")));
		Assert.True(File.Exists(Served("grp_sub_led1.lsp")));
		Assert.False(publisher.bUsed);
	}

	[Fact]
	public void PublishingClearsMediaThatNoProgramOfTheOwnerUses()
	{
		Import(Local("publish"), "old.jpg");
		Processor publisher = Connect();
		publisher.FtpSendLSP("show.lsp", new List<string> { "grp_sub_led1" });
		Assert.True(File.Exists(Served("ImageFileItem/grp_old.jpg")));

		Import(Local("publish2"), "new.jpg");
		// Publishing to grp_ALL drops the older grp_sub_led1 program, so grp_old.jpg is no longer
		// used by any grp program and is deleted, while grp_new.jpg goes up.
		publisher.FtpSendLSP("show.lsp", new List<string> { "grp_ALL" });

		Assert.False(File.Exists(Served("ImageFileItem/grp_old.jpg")));
		Assert.True(File.Exists(Served("ImageFileItem/grp_new.jpg")));
		// Only the broadcast program and the refresh list remain at the top of the served root.
		Assert.Equal(new[] { "grp_ALL.lsp", "grp_refresh.lst" }, Directory.GetFiles(FtpServer.Root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
	}

	[Fact]
	public void StatusFilesGoUpIntoStatusAndComeDownWhenNewer()
	{
		Programs.Reset("grp", Local("display"));
		string status = Path.Combine(_local, "grp_sub_led1_Status.txt");
		File.WriteAllText(status, "playing");
		Processor display = Connect();
		// FtpSendLEDState returns true and places the file under Status on the server.
		Assert.True(display.FtpSendLEDState(status));
		Assert.Equal("playing", File.ReadAllText(Served("Status/grp_sub_led1_Status.txt")));

		string watchRoot = Local("watch");
		Processor.SetRoot(watchRoot, false);
		Processor watcher = Connect();
		// Fetching for grp_sub_led1 brings its status file into the Status folder of the watcher's
		// root.
		watcher.FtpGetLEDState(new List<string> { "grp_sub_led1" });
		Assert.Equal("playing", File.ReadAllText(watchRoot + "Status/grp_sub_led1_Status.txt"));

		File.WriteAllText(status, "stopped");
		Assert.True(display.FtpSendLEDState(status));
		// Setting the server copy an hour ahead makes it newer than the watcher's copy, so the
		// next fetch takes it.
		File.SetLastWriteTimeUtc(Served("Status/grp_sub_led1_Status.txt"), DateTime.UtcNow.AddHours(1));
		watcher.FtpGetLEDState(new List<string> { "grp_sub_led1" });
		Assert.Equal("stopped", File.ReadAllText(watchRoot + "Status/grp_sub_led1_Status.txt"));
	}

	[Fact]
	public void FetchReportsErrorForABadNameOrNoConnection()
	{
		Processor.SetRoot(Local("fetch"), false);
		// A target name with no underscores gives "Error".
		Assert.Equal("Error", Connect().FtpGetLsp("no-underscores"));

		// Nothing answers on port 1 here, so the Processor reports ftpConnected false and a fetch
		// gives "Error".
		Processor offline = new Processor("127.0.0.1", 1, FtpServer.User, FtpServer.Password, "UTF-8");
		Assert.False(offline.ftpConnected);
		Assert.Equal("Error", offline.FtpGetLsp("grp_sub_led1"));
	}
}
