using System;
using System.IO;
using System.Threading;

namespace Rebex.Net
{
	/// <summary>
	/// Base class for FTP streams implemented by this library
	/// </summary>
	internal abstract class FtpStream : Stream
	{
		/// <summary>
		/// Flag to indicate if stream was closed.
		/// </summary>
		protected bool _closed = false;
		
		/// <summary>
		/// Indicates if disconnect shoud be called from Close().
		/// </summary>
		protected bool _disconnectOnClose;

		/// <summary>
		/// Handler registered for transfer progress events.
		/// </summary>
		private FtpTransferProgressEventHandler _eventHandler = null;
		
		/// <summary>
		/// Temporary place to store information when some
		/// exception is thrown in background thread.
		/// </summary>
		protected Exception _exception = null;

		/// <summary>
		/// Transfer finished flag.
		/// </summary>
		protected bool _finished = false;

		/// <summary>
		/// Class which was used to create this stream.
		/// </summary>
		protected Ftp _ftp = null;
		
		/// <summary>
		/// Object used for synchronization.
		/// </summary>
		protected object _sync = new object();

		/// <summary>
		/// Timeout value.
		/// </summary>
		protected int _timeout;

		/// <summary>
		/// Stores tick when some transfer handler was lastly called.
		/// </summary>
		protected long _timerStart;

		/// <summary>
		/// Flag for FtpTransferHandler.
		/// </summary>
		private bool _transferStarted = false;	
		
		/// <summary>
		/// Base constructor.
		/// </summary>
		/// <param name="ftp">Class which was used to create this stream.</param>
		/// <param name="disconnectOnClose">Indicates if disconnect call should be called from Close().</param>
		public FtpStream(Ftp ftp, bool disconnectOnClose)
		{
			// assign parameters
			this._ftp = ftp;

			// assign handler
			_eventHandler = new FtpTransferProgressEventHandler(TransferProgress);
			// The handler removes itself in TransferProgress on the first non-None state, or when the
			// transfer is marked started in any other way.
			this._ftp.TransferProgress += _eventHandler;
			// The waits below allow Timeout plus two AbortTimeouts; 60000 and 5000 give 70000 ms.
			// A value of zero or less turns the timeout checks off.
			this._disconnectOnClose = disconnectOnClose;

			// compute timeout
			this._timeout = ftp.Timeout + ftp.AbortTimeout*2;
		}

		/// <summary>
		/// Checks if Timeout has passed.
		/// </summary>
		protected void CheckTimeout()
        {
            // A non-positive timeout means wait without limit.
            if (_timeout <= 0)
                return;

			// Milliseconds since the last ResetTimeout.
			long now = Environment.TickCount;
			if (now - _timerStart > _timeout)
			{
			    // Closes first, so calls made after the timeout find the stream closed.
			    Close();
				throw new FtpException(Messages.GetString(typeof(FtpStrings), "Timeout"), FtpExceptionStatus.Timeout);
			}
		}

		/// <summary>
		/// This method empty for FTP streams
		/// </summary>
		public override void Flush()
		{
			// no flush at all
		}

		/// <summary>
		/// Reads a sequence of bytes from the current stream and advances the position
		/// within the stream by the number of bytes read.
		/// </summary>
		/// <param name="buffer">An array of bytes.</param>
		/// <param name="offset">The zero-based byte offset in buffer at which to begin storing the data read from the current stream.</param>
		/// <param name="count">The maximum number of bytes to be read from the current stream.</param>
		/// <returns>The total number of bytes read into the buffer.</returns>
		public override int Read(byte[] buffer, int offset, int count)
		{
			// The public Read, Write, Seek and length members are unsupported here. Subclasses
			// override what they need, such as ReadInternal and Write for uploads.
			throw new NotSupportedException(Messages.GetString(typeof(FtpStrings), "StreamReadNotSupported"));
		}

		/// <summary>
		/// Reads a sequence of bytes from the current stream and advances the position
		/// within the stream by the number of bytes read.
		/// </summary>
		/// <param name="buffer">An array of bytes.</param>
		/// <param name="offset">The zero-based byte offset in buffer at which to begin storing the data read from the current stream.</param>
		/// <param name="count">The maximum number of bytes to be read from the current stream.</param>
		/// <returns>The total number of bytes read into the buffer.</returns>
		public virtual int ReadInternal(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException(Messages.GetString(typeof(FtpStrings), "StreamReadNotSupported"));
		}
			
		/// <summary>
		/// Sets actual tick count to timeout timer.
		/// </summary>
		protected void ResetTimeout()
		{
			this._timerStart = Environment.TickCount;
		}

		/// <summary>
		/// Sets the position within the current stream.
		/// </summary>
		/// <param name="offset">A byte offset relative to the origin parameter.</param>
		/// <param name="origin">A value of type SeekOrigin indicating the reference point used
		/// to obtain the new position.</param>
		/// <returns>The new position within the current stream.</returns>
		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException(Messages.GetString(typeof(FtpStrings), "StreamSeekNotSupported"));
		}

		/// <summary>
		/// Sets the length of the current stream.
		/// </summary>
		/// <param name="length">The desired length of the current stream in bytes.</param>
		public override void SetLength(long length)
		{
			throw new NotSupportedException(Messages.GetString(typeof(FtpStrings), "StreamSeekNotSupported"));
		}

		/// <summary>
		/// Throws exception catched in Finish handler (called from different thread)
		/// if some exception was catched. Else do nothing.
		/// </summary>
		public void ThrowException()
		{
			if (_exception != null)
			{
				// FtpException is rethrown as it is. Any other exception is wrapped, keeping its
				// message and itself as the inner exception.
				if (_exception is FtpException)
					throw _exception;
				else
					throw new FtpException(_exception.Message, _exception);
			}
		}
		
		/// <summary>
		/// Marks the transfer as started once a transfer state is reported.
		/// </summary>
		/// <param name="sender">Ftp object which has raised this event.</param>
		/// <param name="e">Progress information.</param>
		public void TransferProgress(object sender, FtpTransferProgressEventArgs e)
		{
			// None-state events are ignored. The first real state marks the start and
			// unsubscribes, so later progress events no longer take the lock.
			if (e.State != FtpTransferState.None)
			{
                _ftp.TransferProgress -= _eventHandler;
				this.TransferStarted = true;
			}
		}

		/// <summary>
		/// Waits until transfer is set to established state or timeout occures.
		/// </summary>
		/// <param name="state">Transfer state (download or upload).</param>
		/// <exception cref="FtpException">Timeout elapsed.</exception>
		public void WaitForTransfer(FtpTransferState state)
		{			
			int deadline;
			// The deadline only matters when the timeout is positive; otherwise the loop waits
			// until the transfer starts.
			if (this._timeout > 0)
				deadline = Environment.TickCount + this._timeout;
			else
				deadline = 0;

			// Polls every millisecond. The upload's Finish also sets TransferStarted, so a
			// transfer that fails before any progress event still ends this wait.
			while (!this.TransferStarted)
			{
				if (this._timeout > 0)
					if (Environment.TickCount > deadline)
					{
						Close();
						throw new FtpException(Messages.GetString(typeof(FtpStrings), "Timeout"), FtpExceptionStatus.Timeout);
					}
				Thread.Sleep(1);
			}

			lock(_sync)
			{
				// If the transfer already finished during setup, an upload stream is marked closed
				// so Close does not wait again. Any stored error is then rethrown.
				if (!_finished)
					return;
				
				//if error has occured while transfer is running
				_closed = (state == FtpTransferState.Uploading);
				ThrowException();
			}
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
			throw new NotSupportedException(Messages.GetString(typeof(FtpStrings), "StreamWriteNotSupported"));
		}

		/// <summary>
		/// Writes a sequence of bytes to the current stream and advances the current
		/// position within this stream by the number of bytes written.
		/// </summary>
		/// <param name="buffer">An array of bytes. This method copies <paramref name="count"/> bytes from buffer to the current stream.</param>
		/// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes
		/// to the current stream.</param>
		/// <param name="count">The number of bytes to be written to the current stream.</param>
		public virtual void WriteInternal(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException(Messages.GetString(typeof(FtpStrings), "StreamWriteNotSupported"));
		}

		#region Stream properties
		/// <summary>
		/// The base stream allows no direction; subclasses override the one they support.
		/// </summary>
		public override bool CanRead
		{
			get
			{ 
				return false;
			}
		}

		public override bool CanSeek
		{
			get
			{ 
				return false;
			}
		}

		public override bool CanWrite
		{
			get
			{ 
				return false;
			}
		}

		public override long Length
		{
			get
			{
				throw new NotSupportedException(Messages.GetString(typeof(FtpStrings), "StreamSeekNotSupported"));
			}
		}

		public override long Position
		{
			get
			{
				throw new NotSupportedException(Messages.GetString(typeof(FtpStrings), "StreamSeekNotSupported"));
			}
			set 
			{
				throw new NotSupportedException(Messages.GetString(typeof(FtpStrings), "StreamSeekNotSupported"));
			}
		}
		#endregion

		#region Other properties

		/// <summary>
		/// Gets the value of the transfer flag.
		/// </summary>
		protected bool TransferStarted
		{
			get
			{ 
				// Locked because Finish on the callback thread sets this flag while another thread
				// polls it.
				lock(_sync) 
				{
					return _transferStarted;
				}
			}
			
			set
			{ 
				lock(_sync)
				{
					_transferStarted = value;
				}
				// A transfer that ends before reporting a state no longer needs the handler either.
				if (value)
					_ftp.TransferProgress -= _eventHandler;
			} 
		}
		#endregion
	}
}
