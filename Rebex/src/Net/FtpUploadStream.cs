using System;
using System.IO;
using System.Threading;

namespace Rebex.Net
{
	/// <summary>
	/// Stream used for uploading files to the FTP server.
	/// </summary>
	internal class FtpUploadStream : FtpStream
	{
		/// <summary>
		/// Data buffer used for async upload
		/// </summary>
		private byte[] _buffer = null;

		/// <summary>
		/// Number of bytes pending to write
		/// </summary>
		private int _count;
		/// <summary>
		/// Index to current buffer (pending data)
		/// </summary>
		private int _offset;
	
		/// <summary>
		/// Opens the steam.
		/// </summary>
		/// <param name="ftp">Ftp class which creates this stream.</param>
		/// <param name="disconnectOnClose">Indicates if disconnect call should be called from Close().</param>
		/// <param name="remotePath">Path to remote file.</param>
		public FtpUploadStream(Ftp ftp, bool disconnectOnClose, string remotePath)
			: base(ftp, disconnectOnClose)
		{			
			// start upload
			this._ftp.BeginPutFile(this, remotePath, new AsyncCallback(Finish), null);
			
			// wait for it
			WaitForTransfer(FtpTransferState.Uploading);
		}

		/// <summary>
		/// Synchronously closes stream.
		/// </summary>
		public override void Close()
		{
		    // The flag is set first under the lock so ReadInternal returns 0, which ends the data
		    // the upload reads and lets it finish. Close then waits for that.
		    lock(_sync)
			{
				if (_closed) // stream closed already
				    return;
				
				// mark as closed here
				// to be able to stop read() from other thread.
				_closed = true;
			}

			// The wait timer starts here; if the upload does not finish in time, Close throws a
			// timeout.
			ResetTimeout();
			
			while (true)
			{
				lock(this._sync)
					if (this._finished)
						break;
				if (this._timeout > 0)
					if (Environment.TickCount - this._timerStart > this._timeout)
						throw new FtpException(Messages.GetString(typeof(FtpStrings), "Timeout"), FtpExceptionStatus.Timeout);

				Thread.Sleep(1);
			}

			// Disconnects only after the upload has finished.
			if (_disconnectOnClose)
			{
				_ftp.Disconnect();
				_ftp.Dispose();
			}
           
			GC.SuppressFinalize(this);

			// A failure caught on the background thread surfaces to the caller here. An
			// FtpException is passed through the FtpException(FtpException) constructor.
			if (_exception != null)
			{
				if (_exception is FtpException)
					throw new FtpException((FtpException)_exception);
				else
					throw new FtpException(_exception.Message, _exception);
			}
		}

		/// <summary>
		/// Handler which is called when upload is finished.
		/// </summary>
		/// <param name="ar">Async call state.</param>
		private void Finish(IAsyncResult ar)
		{
		    try {
				// An EndPutFile failure is stored rather than thrown, because this runs on the
				// callback thread. Close, Write and WaitForTransfer report it later.
				_ftp.EndPutFile(ar);
			} catch (Exception ex) {
				_exception = ex;
			}
			lock(_sync)
			{
				this._finished = true;
				// Also releases WaitForTransfer when the upload ends before any progress event.
				this.TransferStarted = true;
			}
		}

		/// <summary>
		/// Reads the pending data passed to <see cref="Write"/> for the upload.
		/// </summary>
		public override int ReadInternal(byte[] buffer, int offset, int count)
		{
			// A single-buffer handoff. Waits until Write has queued bytes or the stream is closed;
			// returning 0 marks the end of the data.
			while (true)
			{
				lock (_sync)
				{
					if (this._closed)
						return 0;
					if (this._count > 0)
						break;
				}
				Thread.Sleep(1);
			}
			lock (_sync)
			{
				// Partial reads walk the queued buffer. A 10000-byte write read 4096 at a time
				// gives 4096, 4096 and 1808.
				if (count > _count)
					count = _count;
				Array.Copy(_buffer, _offset, buffer, offset, count);
				_offset += count;
				_count -= count;
				// Dropping the buffer and reaching _count 0 is what releases the waiting Write.
				if (_count == 0)
					_buffer = null;
			}
			return count;
		}

		/// <summary>
		/// Writes a sequence of bytes to the current stream and advances the current
		/// position within this stream by the number of bytes written.
		/// </summary>
		/// <param name="buffer">An array of bytes. This method copies <paramref name="count"/> bytes from buffer to the current stream.</param>
		/// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes
		/// to the current stream.</param>
		/// <param name="count">The number of bytes to be written to the current stream.</param>		
		public override void Write(byte[] buffer, int offset, int count)
		{
            if (buffer == null) 
            {
				throw new System.ArgumentNullException("buffer", Messages.GetString("ArgumentNullBuffer"));
            }
            if (offset < 0) 
            {
				throw new System.ArgumentOutOfRangeException("offset");
            }
            if (count < 0) 
            {
				throw new System.ArgumentOutOfRangeException("count");
            }
            // For example, a buffer of length 100 with offset 90 and count 20 is rejected.
            if ((buffer.Length - offset) < count)
            {
				throw new System.ArgumentException(Messages.GetString("ArgumentInvalidOffset"));
			}

			lock (_sync)
			{
				if (this._closed)
                {
					throw new InvalidOperationException(Messages.GetString(typeof(FtpStrings), "StreamClosed"));
                }
                // An upload that already failed reports its error here, before any data is queued.
                if (this._finished)
					ThrowException();
                // A zero-byte write returns only after the closed and finished checks.
                if (count == 0)
                    return;
				// Copied so the caller can reuse its buffer as soon as Write returns.
				_buffer = new byte[count];
				Array.Copy(buffer,offset,_buffer,0,count);
				_count = count;
				_offset = 0;
			}

			ResetTimeout();
			// Write blocks until the reader has taken every byte, so at most one buffer is ever
			// pending. The timer is reset for each Write.
			while (true)
			{	
				lock (_sync)
				{
					if (this._count == 0)
						break;
					if (this._finished)
						ThrowException();
				}
				CheckTimeout();
				Thread.Sleep(1);				
			}
		}


		/// <summary>
		/// This stream only supports writing; reading stays unsupported from the base class.
		/// </summary>
		public override bool CanWrite
		{
			get
			{ 
				return true;
			}
		}
	}
}
