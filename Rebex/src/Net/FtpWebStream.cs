using System.IO;

namespace Rebex.Net
{
	/// <summary>
	/// Stream wrapper used by FtpWebRequest.
	/// </summary>
	internal class FtpWebStream : Stream
	{
		/// <summary>
		/// Inner stream.
		/// </summary>
		private Stream _stream;

		/// <summary>
		/// Initializes a new stream.
		/// </summary>
		public FtpWebStream(Stream stream)
		{
			// Wraps the FTP transfer stream. Close, Read and Write turn FtpException into
			// WebException, as WebRequest callers expect. Other members pass calls and exceptions
			// through unchanged.
			_stream = stream;
		}

		/// <summary>
		/// Closes the stream.
		/// </summary>
		public override void Close()
		{
			try
			{
				// Close is translated too, because it can raise FtpException.
				_stream.Close();
			}
			catch(FtpException e)
			{
				throw e.ToWebException();
			}
		}

		/// <summary>
		/// Flushes the stream buffers.
		/// </summary>
		public override void Flush()
		{
			_stream.Flush();
		}

		/// <summary>
		/// Reads from the stream.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			try
			{
				return _stream.Read(buffer, offset, count);
			}
			catch(FtpException e)
			{
				throw e.ToWebException();
			}
		}

		/// <summary>
		/// Moves to the position in the stream.
		/// </summary>
		public override long Seek(long offset, SeekOrigin origin)
		{
			return _stream.Seek(offset, origin);
		}

		/// <summary>
		/// Sets the length of the stream.
		/// </summary>
		public override void SetLength(long length)
		{
			_stream.SetLength(length);
		}

		/// <summary>
		/// Writes to the stream.
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			try
			{
				_stream.Write(buffer, offset, count);
			}
			catch(FtpException e)
			{
				throw e.ToWebException();
			}
		}

		/// <summary>
		/// Indicates whether the stream can be read.
		/// </summary>
		public override bool CanRead
		{
			get { return _stream.CanRead; }
		}

		/// <summary>
		/// Indicates whether the stream can seek.
		/// </summary>
		public override bool CanSeek
		{
			get { return _stream.CanSeek; }
		}

		/// <summary>
		/// Indicates whether the stream can be written to.
		/// </summary>
		public override bool CanWrite
		{
			get { return _stream.CanWrite; }
		}

		/// <summary>
		/// Gets the length of the stream.
		/// </summary>
		public override long Length
		{
			get { return _stream.Length; }
		}

		/// <summary>
		/// Gets or sets the current stream position.
		/// </summary>
		public override long Position
		{
			get { return _stream.Position; }
			set { _stream.Position = value; }
		}
	}
}
