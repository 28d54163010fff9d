/*
 * Tests the Begin/End pairs of Ftp against the test server. Each pair must run its call and give
 * back what the synchronous call would, and a callback must receive the caller's state. An
 * IAsyncResult may be ended only once and only by its own End method. A second call made while one
 * runs fails as pending, and Abort must stop a running download while the session stays usable or
 * ends cleanly.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Rebex.Net;
using Xunit;

public class FtpAsyncTests
{
	[Fact]
	public void BeginEndPairsRunTheCallsAndCallBackWithTheState()
	{
		string folder = FtpServer.Folder("async");
		string local = Path.Combine(FtpServer.Folder("async-local"), "src.bin");
		File.WriteAllBytes(local, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });

		using (Ftp ftp = new Ftp())
		{
			Assert.StartsWith("220", ftp.EndConnect(ftp.BeginConnect("127.0.0.1", FtpServer.Port, null, null)));
			ftp.EndLogin(ftp.BeginLogin(FtpServer.User, FtpServer.Password, null, null));
			ftp.EndChangeDirectory(ftp.BeginChangeDirectory("/async", null, null));
			ftp.EndSetTransferType(ftp.BeginSetTransferType(FtpTransferType.Binary, null, null));

			object seen = null;
			ManualResetEvent called = new ManualResetEvent(false);
			// The callback runs only after the call has completed, so the test waits on the event
			// for up to ten seconds before it checks the state it saw; EndPutFile then returns the
			// 9 bytes sent.
			IAsyncResult ar = ftp.BeginPutFile(local, "a.bin", delegate(IAsyncResult r) { seen = r.AsyncState; called.Set(); }, "my state");
			Assert.True(called.WaitOne(10000));
			Assert.Equal("my state", seen);
			Assert.Equal(9, ftp.EndPutFile(ar));

			// 3 bytes from local offset 5.
			Assert.Equal(3, ftp.EndAppendFile(ftp.BeginAppendFile(local, "a.bin", 5, 3, null, null)));
			MemoryStream back = new MemoryStream();
			ftp.EndGetFile(ftp.BeginGetFile("a.bin", back, null, null));
			// The nine uploaded bytes are followed by the three appended bytes 6, 7 and 8 taken
			// from offset 5, which gives twelve bytes, as GetFileLength confirms below.
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 6, 7, 8 }, back.ToArray());

			Assert.Equal(12, ftp.EndGetFileLength(ftp.BeginGetFileLength("a.bin", null, null)));
			Assert.Equal("a.bin", ftp.EndGetList(ftp.BeginGetList(null, null)).Cast<FtpItem>().Single().Name);
			Assert.Equal(new[] { "a.bin" }, ftp.EndGetNameList(ftp.BeginGetNameList("*.bin", null, null)));
			Assert.StartsWith("221", ftp.EndDisconnect(ftp.BeginDisconnect(null, null)));
		}
	}

	[Fact]
	public void EachResultEndsOnceAndOnlyThroughItsOwnEndCall()
	{
		FtpServer.Folder("ends");
		using (Ftp ftp = FtpServer.Login("ends"))
		{
			IAsyncResult ar = ftp.BeginGetCurrentDirectory(null, null);
			Assert.Equal("/ends", ftp.EndGetCurrentDirectory(ar));
			// This matches Finish in RebexAsyncResult: a second End on the same result throws
			// InvalidOperationException, and an End for another method throws ArgumentException.
			Assert.Throws<InvalidOperationException>(() => ftp.EndGetCurrentDirectory(ar));
			Assert.Throws<ArgumentException>(() => ftp.EndGetSystemName(ar));

			// While a call runs, another one is refused as pending.
			ar = ftp.BeginKeepAlive(null, null);
			FtpException pending = Assert.Throws<FtpException>(() => ftp.GetSystemName());
			Assert.Equal(FtpExceptionStatus.Pending, pending.Status);
			ftp.EndKeepAlive(ar);
			// Once the pending call has been ended, synchronous calls work again.
			Assert.Equal("UNIX Type: L8", ftp.GetSystemName());
		}
	}

	/// <summary>
	/// Takes its time with each write, so that a download is still running when it is aborted.
	/// </summary>
	class SlowStream : MemoryStream
	{
		public override void Write(byte[] buffer, int offset, int count)
		{
			// The 20 ms pause per write keeps a 50 MiB download running long enough for Abort to
			// reach it.
			Thread.Sleep(20);
			base.Write(buffer, offset, count);
		}
	}

	[Fact]
	public void AbortStopsARunningDownloadAndLeavesTheSessionUsable()
	{
		string folder = FtpServer.Folder("abort");
		File.WriteAllBytes(Path.Combine(folder, "huge.bin"), new byte[50 * 1024 * 1024]);

		using (Ftp ftp = FtpServer.Login("abort"))
		{
			ftp.SetTransferType(FtpTransferType.Binary);
			// An Abort with nothing running leaves nothing behind for the transfer that follows.
			ftp.Abort();
			SlowStream slow = new SlowStream();
			IAsyncResult ar = ftp.BeginGetFile("huge.bin", slow, null, null);
			// Waits for the first bytes to arrive, so that Abort hits a transfer that has really
			// started.
			while (slow.Length == 0)
				Thread.Sleep(10);

			ftp.Abort();
			FtpException e = Assert.Throws<FtpException>(() => ftp.EndGetFile(ar));
			Assert.Equal(FtpExceptionStatus.OperationAborted, e.Status);
			Assert.True(slow.Length < 50 * 1024 * 1024);

			// After Abort the connection may be dropped. If it stays up, it must be Ready and
			// still in its folder.
			if (ftp.State == FtpState.Disconnected)
				return;
			Assert.Equal(FtpState.Ready, ftp.State);
			Assert.Equal("/abort", ftp.GetCurrentDirectory());
		}
	}
}
