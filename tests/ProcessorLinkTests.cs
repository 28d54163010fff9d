/*
 * Tests Processor's TCP link. The test holds a loopback listener on a free port and starts the
 * client end in a second application domain through LinkClient. It accepts that connection as a
 * server Processor, which sends a program and its media. The client plays the program, obeys pause
 * and stop, and answers ping and state requests. A second test checks that a name leading out of
 * root is refused, both when receiving a file and when a client asks the sender for one.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NetManager;
using Xunit;

/// <summary>
/// The client end of the TCP link, in an application domain of its own, since Processor keeps
/// its root in a static field and the two ends need roots of their own.
/// </summary>
public class LinkClient : MarshalByRefObject
{
	/// <summary>
	/// Played, Paused and Stopped are set by the client's handlers and read by the test through the
	/// cross-domain proxy.
	/// </summary>
	Processor _client;
	Thread _doing;
	public string Played;
	public int Paused, Stopped;

	public bool Start(string root, string name, int port)
	{
		// This sets the static root of this domain only, so the server's root is left alone.
		Processor.SetRoot(root, false);
		_client = new Processor(name, "127.0.0.1", (ushort)port);
		_client.PlayHandler = delegate(object lsp) { Played = (string)lsp; };
		_client.PauseHandler = delegate { Paused++; };
		_client.StopHandler = delegate { Stopped++; };
		// A state request is answered with the last played name, which the server then reads as
		// "playing show.lsp".
		_client.StateHandler = delegate { _client.Write("playing " + Played); };
		if (!_client.Connect())
			return false;
		// Doing runs on its own thread, so Start returns to the test while the client keeps
		// working.
		_doing = new Thread(_client.Doing);
		_doing.Start();
		return true;
	}

	public bool Stop()
	{
		_client.Stop();
		// Returns whether the Doing thread ended within ten seconds.
		return _doing.Join(10000);
	}
}

public class ProcessorLinkTests : IDisposable
{
	/// <summary>
	/// Port 0 lets the system choose a free port, which the Port property reads back.
	/// </summary>
	readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

	public ProcessorLinkTests()
	{
		_listener.Start();
	}

	public void Dispose()
	{
		_listener.Stop();
	}

	int Port
	{
		get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
	}

	static void WaitFor(Func<bool> condition)
	{
		// Polls up to 1000 times at 10 ms, about ten seconds, then asserts once more so that a
		// timeout fails the test.
		for (int i = 0; i < 1000 && !condition(); i++)
			Thread.Sleep(10);
		Assert.True(condition());
	}

	[Fact]
	public void ServerSendsTheProgramAndOnlyTheMediaTheClientLacksThenCommandsIt()
	{
		string serverRoot = FtpServer.Folder("link-server") + "/";
		string clientRoot = FtpServer.Folder("link-client") + "/";
		Programs.Reset("grp", serverRoot);
		Processor.LoadLSP(Programs.Make(FtpServer.Folder("link-source"), "show.lsp", "pic.jpg", "kept.jpg"), true);

		// The client holds a file that agrees in length and time but not in content: it counts as
		// current and is not sent again.
		string kept = serverRoot + "ImageFileItem/grp_kept.jpg";
		DateTime time = File.GetLastWriteTime(kept);
		// Cuts the time down to a whole second by subtracting Ticks mod TicksPerSecond; for
		// example, 12:00:05.25 becomes 12:00:05. The client copy is then given that exact time.
		File.SetLastWriteTime(kept, time.AddTicks(-(time.Ticks % TimeSpan.TicksPerSecond)));
		Directory.CreateDirectory(clientRoot + "ImageFileItem");
		// This text has the same length as "picture kept.jpg" but different content.
		File.WriteAllText(clientRoot + "ImageFileItem/grp_kept.jpg", "picture KEPT.jpg");
		File.SetLastWriteTime(clientRoot + "ImageFileItem/grp_kept.jpg", File.GetLastWriteTime(kept));

		AppDomain domain = AppDomain.CreateDomain("client", null, AppDomain.CurrentDomain.SetupInformation);
		try
		{
			LinkClient client = (LinkClient)domain.CreateInstanceAndUnwrap(typeof(LinkClient).Assembly.FullName, typeof(LinkClient).FullName);
			Assert.True(client.Start(clientRoot, "led1", Port));

			// AcceptTcpClient waits until the client started above connects.
			Processor server = new Processor(_listener.AcceptTcpClient());
			Assert.Equal("led1", server.WaitLogin());
			server.SendLSP("show.lsp");
			WaitFor(() => client.Played == "show.lsp");

			foreach (string file in new[] { "show.lsp", "Image/grp_bg.png", "Sound/grp_music.mp3", "ImageFileItem/grp_pic.jpg" })
				Assert.Equal(File.ReadAllBytes(serverRoot + file), File.ReadAllBytes(clientRoot + file));
			Assert.Equal("picture KEPT.jpg", File.ReadAllText(clientRoot + "ImageFileItem/grp_kept.jpg"));
			// Every byte counted for the sends was sent.
			Assert.Equal(server.uSumSendBytes, server.uSendedBytes);

			// A sent file can be changed at once, and the program sent again brings the change.
			File.WriteAllText(serverRoot + "ImageFileItem/grp_pic.jpg", "picture PIC.jpg, changed");
			client.Played = null;
			server.SendLSP("show.lsp");
			WaitFor(() => client.Played == "show.lsp");
			Assert.Equal("picture PIC.jpg, changed", File.ReadAllText(clientRoot + "ImageFileItem/grp_pic.jpg"));

			server.Write("pause");
			server.Write("stop");
			WaitFor(() => client.Paused == 1 && client.Stopped == 1);
			Assert.True(server.Ping());
			Assert.True(server.State());
			Assert.Equal("playing show.lsp", server.state);

			Assert.True(client.Stop());
		}
		finally
		{
			AppDomain.Unload(domain);
		}
	}

	[Fact]
	public void NamesThatClimbOutOfRootAreRefused()
	{
		string serverRoot = FtpServer.Folder("climb-server") + "/";
		Programs.Reset("grp", serverRoot);
		Processor.LoadLSP(Programs.Make(FtpServer.Folder("climb-source"), "show.lsp", "pic.jpg"), true);

		// Even a Processor that never connected throws IOException for a received name leading out
		// of root, and nothing is written there.
		Assert.Throws<IOException>(() => new Processor("led", "127.0.0.1", 1).ReceiveFile("..\\outside.txt", 1, DateTime.Now));
		Assert.False(File.Exists(serverRoot + "../outside.txt"));

		// A client that asks for a file outside root.
		using (TcpClient raw = new TcpClient("127.0.0.1", Port))
		{
			Processor server = new Processor(_listener.AcceptTcpClient());
			BinaryReader reader = new BinaryReader(raw.GetStream());
			BinaryWriter writer = new BinaryWriter(raw.GetStream());
			// Each message is a 4-byte length followed by that many bytes in the default encoding.
			Func<string> read = delegate { return Encoding.Default.GetString(reader.ReadBytes(reader.ReadInt32())); };
			Action<string> write = delegate(string line)
			{
				byte[] bytes = Encoding.Default.GetBytes(line);
				writer.Write(bytes.Length);
				writer.Write(bytes);
				writer.Flush();
			};

			Task send = Task.Run(() => server.SendLSP("show.lsp"));
			// The first message is a header split on '|'. Its third field is a byte count, and
			// that many bytes are read and skipped.
			string[] header = read().Split('|');
			reader.ReadBytes(int.Parse(header[2]));
			// The raw client replies with an int 0, then reads a count and that many further
			// messages.
			writer.Write(0);
			writer.Flush();
			for (int count = int.Parse(read()); count > 0; count--)
				read();
			// Asks for one file, with a name that lies outside root.
			write("1");
			write("..\\outside.txt");

			// The send fails with IOException, which Wait wraps in an AggregateException.
			AggregateException e = Assert.Throws<AggregateException>(() => send.Wait(10000));
			Assert.IsType<IOException>(e.InnerException);
			Assert.False(server.bUsed);
		}
	}
}
