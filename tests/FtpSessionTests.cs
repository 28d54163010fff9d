/*
 * Tests the Ftp control session: login, reinitialize and disconnect together with the events each
 * one raises, and raw commands with ReadResponse, Site and Flush. It also covers refused commands
 * and logins, a failed connect, and argument checks made before anything is sent. SlowServer
 * provides a one-shot loopback server with scripted replies. With it the tests can check a
 * preliminary reply that comes before the final one, and a reply that arrives after a Flush has
 * timed out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Rebex.Net;
using Xunit;

public class FtpSessionTests
{
	[Fact]
	public void SessionLogsInReinitializesAndDisconnectsReportingEachStep()
	{
		List<FtpState> states = new List<FtpState>();
		List<string> commands = new List<string>();
		List<string> responses = new List<string>();
		using (Ftp ftp = new Ftp())
		{
			// The handlers record every state, command and reply in order, for the checks made
			// after the session ends.
			ftp.StateChanged += delegate(object s, FtpStateChangedEventArgs e) { states.Add(e.NewState); };
			ftp.CommandSent += delegate(object s, FtpCommandSentEventArgs e) { commands.Add(e.Command); };
			ftp.ResponseRead += delegate(object s, FtpResponseReadEventArgs e) { responses.Add(e.Response); };

			Assert.StartsWith("220", ftp.Connect("127.0.0.1", FtpServer.Port));
			Assert.StartsWith("230", ftp.Login(FtpServer.User, FtpServer.Password));
			Assert.Equal(FtpState.Ready, ftp.State);
			Assert.Equal("UNIX Type: L8", ftp.GetSystemName());
			ftp.KeepAlive();
			ftp.Reinitialize();
			// A null user logs in anonymously.
			Assert.StartsWith("230", ftp.Login(null, null));
			Assert.StartsWith("221", ftp.Disconnect());
			Assert.Equal(FtpState.Disconnected, ftp.State);
		}

		// Connect sends nothing, so the list starts with USER; the password appears as sent, and
		// the null login sends the user anonymous with the password guest.
		Assert.Equal(new[] { "USER " + FtpServer.User, "PASS " + FtpServer.Password, "SYST", "NOOP", "REIN", "USER anonymous", "PASS guest", "QUIT" }, commands);
		Assert.Contains(responses, r => r.StartsWith("215 "));
		// The first four states are connecting, reading the greeting, ready and sending USER; the
		// last state is Disposed, raised when the using block ends.
		Assert.Equal(new List<FtpState> { FtpState.Connecting, FtpState.Reading, FtpState.Ready, FtpState.Sending }, states.GetRange(0, 4));
		Assert.Contains(FtpState.Processing, states);
		Assert.Equal(FtpState.Disposed, states[states.Count - 1]);
	}

	[Fact]
	public void RawCommandsSiteAndFlushReadTheServersReplies()
	{
		using (Ftp ftp = FtpServer.Login(""))
		{
			ftp.SendCommand("NOOP");
			FtpResponse response = ftp.ReadResponse();
			Assert.Equal(200, response.Code);
			// Group is the first digit of the code, so 200 gives 2.
			Assert.Equal(2, response.Group);

			Assert.StartsWith("214", ftp.Site("HELP"));

			// A reply nobody read yet is what Flush gives; with nothing pending it gives null.
			ftp.SendCommand("NOOP");
			Assert.Equal(200, ftp.Flush(5000).Code);
			Assert.Null(ftp.Flush(100));
			// After Flush the session still runs normal commands.
			Assert.Equal("/", ftp.GetCurrentDirectory());
		}
	}

	/// <summary>
	/// A server for one control connection that greets, answers REIN with a preliminary and then
	/// a final reply, and NOOP only after half a second; gives its port.
	/// </summary>
	static int SlowServer()
	{
		// Port 0 lets the system pick a free port, which is read back once the listener has
		// started.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Thread thread = new Thread(delegate()
		{
			using (TcpClient client = listener.AcceptTcpClient())
			{
				// Stopping the listener after the first client means the server handles a single
				// connection.
				listener.Stop();
				StreamReader reader = new StreamReader(client.GetStream());
				StreamWriter writer = new StreamWriter(client.GetStream());
				writer.AutoFlush = true;
				writer.Write("220 ready\r\n");
				// Loops until the client closes; commands other than REIN and NOOP get no reply.
				for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
				{
					if (line == "REIN")
						writer.Write("120 soon\r\n220 ready\r\n");
					if (line == "NOOP")
					{
						Thread.Sleep(500);
						writer.Write("200 late\r\n");
					}
				}
			}
		});
		thread.IsBackground = true;
		thread.Start();
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	[Fact]
	public void ReinitializeWaitsForTheFinalReplyAndFlushReadsAReplyThatCameLate()
	{
		using (Ftp ftp = new Ftp())
		{
			ftp.Connect("127.0.0.1", SlowServer());
			// Reinitialize returns only after the 220 that follows the 120, and leaves the session
			// Ready.
			ftp.Reinitialize();
			Assert.Equal(FtpState.Ready, ftp.State);

			// The reply comes after the first Flush gave up; the next one reads it.
			ftp.SendCommand("NOOP");
			Assert.Null(ftp.Flush(100));
			// The server replies after 500 ms, so after this pause the reply is already waiting to
			// be read.
			Thread.Sleep(1000);
			Assert.Equal(200, ftp.Flush(1000).Code);
		}
	}

	[Fact]
	public void RefusedCommandThrowsWithTheServersReplyAndTheSessionGoesOn()
	{
		using (Ftp ftp = FtpServer.Login(""))
		{
			FtpException e = Assert.Throws<FtpException>(() => ftp.DeleteFile("no-such-file"));
			Assert.Equal(FtpExceptionStatus.ProtocolError, e.Status);
			// The server's 550 reply is kept on the exception, and the session stays Ready for the
			// next command.
			Assert.Equal(550, e.Response.Code);
			Assert.Equal(FtpState.Ready, ftp.State);
			Assert.Equal("/", ftp.GetCurrentDirectory());
		}
	}

	[Fact]
	public void WrongPasswordIsRefused()
	{
		using (Ftp ftp = new Ftp())
		{
			ftp.Connect("127.0.0.1", FtpServer.Port);
			FtpException e = Assert.Throws<FtpException>(() => ftp.Login(FtpServer.User, "wrong"));
			Assert.Equal(530, e.Response.Code);
		}
	}

	[Fact]
	public void ConnectingToAClosedPortFailsWithConnectFailure()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		// Starting and then stopping a listener yields a loopback port with nothing listening on
		// it.
		listener.Stop();

		using (Ftp ftp = new Ftp())
		{
			FtpException e = Assert.Throws<FtpException>(() => ftp.Connect("127.0.0.1", port));
			Assert.Equal(FtpExceptionStatus.ConnectFailure, e.Status);
			// The socket failure comes wrapped as a ProxySocketException even though no proxy is
			// set.
			Assert.IsType<ProxySocketException>(e.InnerException);
			Assert.Equal(FtpState.Disconnected, ftp.State);
		}
	}

	[Fact]
	public void BadArgumentsAreRejectedBeforeAnythingIsSent()
	{
		using (Ftp ftp = new Ftp())
		{
			// The ftp object never connected, so each check shows that validation runs before any
			// traffic and names the bad parameter. A null value, an empty text, a NUL character, a
			// line break, a null stream, a negative offset, port 0 and an empty command are all
			// refused.
			Assert.Throws<ArgumentNullException>("remotePath", () => ftp.DeleteFile(null));
			Assert.Throws<ArgumentException>("remotePath", () => ftp.ChangeDirectory(""));
			Assert.Throws<ArgumentException>("remotePath", () => ftp.GetFileLength("a\0b"));
			Assert.Throws<ArgumentException>("remotePath", () => ftp.DeleteFile("old.txt\r\nnew.txt"));
			Assert.Throws<ArgumentNullException>("sourceStream", () => ftp.PutUniqueFile((System.IO.Stream)null));
			Assert.Throws<ArgumentOutOfRangeException>("remoteOffset", () => ftp.GetFile("a", new System.IO.MemoryStream(), -1));
			Assert.Throws<ArgumentOutOfRangeException>("serverPort", () => ftp.Connect("127.0.0.1", 0));
			Assert.Throws<ArgumentException>("command", () => ftp.SendCommand(""));
		}
	}
}
