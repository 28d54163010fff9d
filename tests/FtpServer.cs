using System;
using System.IO;
using Rebex.Net;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The stubs/ftpserver.py that tests/run started: its port, user, password and root folder.
/// </summary>
static class FtpServer
{
	public static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("FTP_PORT"));
	public static readonly string User = Environment.GetEnvironmentVariable("FTP_USER");
	public static readonly string Password = Environment.GetEnvironmentVariable("FTP_PASSWORD");
	public static readonly string Root = Environment.GetEnvironmentVariable("FTP_ROOT");

	/// <summary>
	/// Makes an empty folder of that name under the server's root and gives its local path.
	/// </summary>
	public static string Folder(string name)
	{
		string path = Path.Combine(Root, name);
		if (Directory.Exists(path))
			Directory.Delete(path, true);
		Directory.CreateDirectory(path);
		return path;
	}

	/// <summary>
	/// Empties the server's root, for the tests that work in it.
	/// </summary>
	public static void ClearRoot()
	{
		foreach (string folder in Directory.GetDirectories(Root))
			Directory.Delete(folder, true);
		foreach (string file in Directory.GetFiles(Root))
			File.Delete(file);
	}

	/// <summary>
	/// A logged-in Ftp in that folder of the server.
	/// </summary>
	public static Ftp Login(string folder)
	{
		Ftp ftp = new Ftp();
		ftp.Connect("127.0.0.1", Port);
		ftp.Login(User, Password);
		ftp.ChangeDirectory("/" + folder);
		return ftp;
	}
}
