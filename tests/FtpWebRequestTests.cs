using System;
using System.IO;
using System.Net;
using Rebex.Net;
using Xunit;

public class FtpWebRequestTests
{
	static FtpWebRequestTests()
	{
		// Registering the prefix before any test runs makes WebRequest.Create return the Rebex
		// type, which Create asserts.
		WebRequest.RegisterPrefix("ftp://", Rebex.Net.FtpWebRequest.Creator);
	}

	static byte[] Data()
	{
		byte[] data = new byte[100000];
		// A fixed seed gives the same 100000 bytes on each call, so a test can compare what it
		// wrote with a fresh copy.
		new Random(5).NextBytes(data);
		return data;
	}

	static WebRequest Create(string path, bool withCredentials)
	{
		WebRequest request = WebRequest.Create("ftp://127.0.0.1:" + FtpServer.Port + "/web/" + path);
		Assert.IsType<Rebex.Net.FtpWebRequest>(request);
		if (withCredentials)
			request.Credentials = new NetworkCredential(FtpServer.User, FtpServer.Password);
		return request;
	}

	static byte[] ReadAll(Stream stream)
	{
		// The using disposes the response stream once it has been read.
		using (stream)
		{
			MemoryStream copy = new MemoryStream();
			stream.CopyTo(copy);
			return copy.ToArray();
		}
	}

	[Fact]
	public void DownloadsWithCredentialsAndAnonymously()
	{
		byte[] data = Data();
		File.WriteAllBytes(Path.Combine(FtpServer.Folder("web"), "file.bin"), data);

		using (WebResponse response = Create("file.bin", true).GetResponse())
		{
			Assert.Equal(data, ReadAll(response.GetResponseStream()));
			// A download reports this content type.
			Assert.Equal("binary/octet-stream", response.ContentType);
		}

		// With no credentials the request logs in as anonymous.
		WebRequest request = Create("file.bin", false);
		IAsyncResult ar = request.BeginGetResponse(null, "state");
		Assert.Equal("state", ar.AsyncState);
		using (WebResponse response = request.EndGetResponse(ar))
			Assert.Equal(data, ReadAll(response.GetResponseStream()));
	}

	[Fact]
	public void UploadsWithStorAndPut()
	{
		string folder = FtpServer.Folder("web");
		byte[] data = Data();

		WebRequest stor = Create("stor.bin", true);
		stor.Method = "STOR";
		using (Stream stream = stor.GetRequestStream())
			stream.Write(data, 0, data.Length);
		Assert.Equal(data, File.ReadAllBytes(Path.Combine(folder, "stor.bin")));

		WebRequest put = Create("put.bin", true);
		put.Method = "PUT";
		// PUT is accepted and is reported back as STOR.
		Assert.Equal("STOR", put.Method);
		using (Stream stream = put.EndGetRequestStream(put.BeginGetRequestStream(null, null)))
			stream.Write(data, 0, 1000);
		Assert.Equal(1000, new FileInfo(Path.Combine(folder, "put.bin")).Length);
	}

	[Fact]
	public void FailuresComeAsWebExceptions()
	{
		FtpServer.Folder("web");

		// The refused RETR surfaces from GetResponse or, when the transfer had already begun,
		// from reading the response stream.
		WebException missing = Assert.Throws<WebException>(() => ReadAll(Create("missing.bin", true).GetResponse().GetResponseStream()));
		Assert.Equal(WebExceptionStatus.ProtocolError, missing.Status);
		// The inner FtpException carries the server's 550 reply.
		Assert.Equal(550, Assert.IsType<FtpException>(missing.InnerException).Response.Code);

		WebRequest async = Create("missing.bin", true);
		WebException asyncMissing = Assert.Throws<WebException>(() => ReadAll(async.EndGetResponse(async.BeginGetResponse(null, null)).GetResponseStream()));
		Assert.Equal(WebExceptionStatus.ProtocolError, asyncMissing.Status);

		// A request left on its default method gives no request stream, and DELE is not accepted
		// as a method.
		Assert.Throws<ProtocolViolationException>(() => Create("x.bin", true).GetRequestStream());
		Assert.Throws<ArgumentException>(() => Create("x.bin", true).Method = "DELE");
	}
}
