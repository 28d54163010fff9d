using System.IO;
using NetManager;

/// <summary>
/// Makes LED-player programs (.lsp files) and the media they name, for the NetManager tests.
/// </summary>
static class Programs
{
	/// <summary>
	/// Writes into folder the media files and an .lsp naming them by their full paths: a page
	/// background image, a background sound and one image item per name in images.
	/// </summary>
	public static string Make(string folder, string lspName, params string[] images)
	{
		string items = "";
		foreach (string image in images)
		{
			File.WriteAllText(Path.Combine(folder, image), "picture " + image);
			items += "<FileItemBase xsi:type=\"ImageFileItem\"><FileName>" + Path.Combine(folder, image) + "</FileName></FileItemBase>";
		}
		File.WriteAllText(Path.Combine(folder, "bg.png"), "background");
		File.WriteAllText(Path.Combine(folder, "music.mp3"), "sound");

		string lsp = Path.Combine(folder, lspName);
		File.WriteAllText(lsp,
			"<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
			"<LED xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" +
			"<GlobalPage><BgImage></BgImage><BgSounds /><Items /></GlobalPage>" +
			"<Pages><Page Name=\"first\">" +
			"<BgImage>" + Path.Combine(folder, "bg.png") + "</BgImage>" +
			"<BgSounds><string>" + Path.Combine(folder, "music.mp3") + "</string></BgSounds>" +
			"<Items><PlayItem xsi:type=\"FileItem\"><Items>" + items + "</Items></PlayItem>" +
			"<PlayItem xsi:type=\"TextItem\" /></Items>" +
			"</Page><Page Name=\"second\" /></Pages></LED>");
		return lsp;
	}

	/// <summary>
	/// Forgets every program Processor has loaded, and sets owner and root.
	/// </summary>
	public static void Reset(string owner, string root)
	{
		Processor.lsps.Clear();
		Processor.lsp_pages.Clear();
		Processor.mediafileuse.Clear();
		Processor.SetOwner(owner);
		Processor.SetRoot(root, false);
	}
}
