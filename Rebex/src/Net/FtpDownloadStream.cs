/*
 * Exposes a remote file as a readable stream. The constructor starts a background download that
 * writes into this object: received chunks arrive through WriteInternal and are queued as Blocks,
 * while Read drains the queue on the caller's side. All shared state is guarded by _sync. Finish
 * runs when the download ends and records any error, which Read and Close rethrow. Close aborts
 * the transfer and waits for Finish before releasing the session.
 */
#region Using directives

using System;
using System.Collections;
using System.Threading;

#endregion

namespace Rebex.Net
{
	/// <summary>
	/// Stream that downloads a remote file in the background and lets the caller read it.
	/// </summary>
	internal class FtpDownloadStream : FtpStream
	{
		/// <summary>
		/// WriteInternal waits while this many bytes are queued, so the queue can exceed it by at
		/// most one received chunk.
		/// </summary>
		private const int MaxQueuedLength = 65536;

		private int _length;
		private Queue _queue;

		public FtpDownloadStream(Ftp ftp, bool disconnectOnClose, string remotePath)
			: base(ftp, disconnectOnClose)
		{
			_queue = new Queue();
			_length = 0;

			_ftp.BeginGetFile(remotePath, this, new AsyncCallback(Finish), null);
			WaitForTransfer(FtpTransferState.Downloading);
		}

		/// <summary>
		/// Aborts the transfer and closes the stream.
		/// </summary>
		public override void Close()
		{
			lock (_sync)
			{
				if (_closed)
					return;
				_closed = true;
			}

			_ftp.Abort();
			ResetTimeout();

			// Waits for the Finish callback so the session is idle before it is disconnected. The
			// wait is bounded only when _timeout is positive; past it, a session this stream owns is
			// released before the timeout is thrown.
			while (true)
			{
				lock (_sync)
				{
					if (_finished)
						break;
				}

				if (_timeout > 0 && Environment.TickCount - _timerStart > _timeout)
				{
					if (_disconnectOnClose)
						_ftp.Dispose();
					throw new FtpException(Messages.GetString(typeof(FtpStrings), "Timeout"), FtpExceptionStatus.Timeout);
				}

				Thread.Sleep(1);
			}

			if (_disconnectOnClose)
			{
				_ftp.Disconnect();
				_ftp.Dispose();
			}

			GC.SuppressFinalize(this);

			if (_exception == null)
				return;

			FtpException ftpException = _exception as FtpException;
			if (ftpException != null)
				throw new FtpException(ftpException);

			throw new FtpException(_exception.Message, _exception);
		}

		private void Finish(IAsyncResult ar)
		{
			try
			{
				_ftp.EndGetFile(ar);
			}
			catch (FtpException e)
			{
				// An abort comes from Close and is not kept as an error; the control channel is
				// flushed instead, and any failure there is ignored.
				if (e.Status != FtpExceptionStatus.OperationAborted)
				{
					_exception = e;
				}
				else
				{
					try
					{
						_ftp.Flush(1000);
					}
					catch
					{
					}
				}
			}
			catch (Exception e)
			{
				_exception = e;
			}

			lock (_sync)
			{
				_finished = true;
				// TransferStarted is set here as well, so it is true after Finish even if the
				// download never started.
				TransferStarted = true;
			}
		}

		/// <summary>
		/// Reads downloaded data into the buffer.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer", Messages.GetString("ArgumentNullBuffer"));

			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset");

			if (count < 0)
				throw new ArgumentOutOfRangeException("count");

			if (buffer.Length - offset < count)
				throw new ArgumentException(Messages.GetString("ArgumentInvalidOffset"));

			lock (_sync)
			{
				if (_closed)
					throw new InvalidOperationException(Messages.GetString(typeof(FtpStrings), "StreamClosed"));
			}

			if (count == 0)
				return 0;

			ResetTimeout();

			while (true)
			{
				lock (_sync)
				{
					// Read reports end of stream, or throws the stored error, only once the queue
					// is empty and the download has finished.
					if (_length == 0 && _finished)
					{
						if (_exception != null)
							throw _exception;
						return 0;
					}

					if (_length > 0)
						break;
				}

				CheckTimeout();
				Thread.Sleep(1);
			}

			int total = 0;
			lock (_sync)
			{
				// Takes as much as fits from consecutive blocks; for example, blocks of 100 and 50
				// bytes with count 120 give 100 from the first, which is dequeued, and 20 from the
				// second, which keeps 30.
				do
				{
					Block block = (Block) _queue.Peek();
					int read = block.Read(buffer, offset, count);
					if (block.IsEmpty)
						_queue.Dequeue();

					total += read;
					offset += read;
					count -= read;
				} while (_queue.Count != 0 && count > 0);

				_length -= total;
				return total;
			}
		}

		/// <summary>
		/// Queues downloaded data for reading.
		/// </summary>
		public override void WriteInternal(byte[] buffer, int offset, int count)
		{
			if (count == 0)
				return;

			while (true)
			{
				lock (_sync)
				{
					// After Close, incoming data is dropped so the transfer side is not left
					// waiting for space.
					if (_closed)
						return;

					if (_length < MaxQueuedLength)
						break;
				}

				Thread.Sleep(1);
			}

			lock (_sync)
			{
				// Copied because the caller's buffer is reused for the next receive.
				byte[] data = new byte[count];
				Array.Copy(buffer, offset, data, 0, count);
				_queue.Enqueue(new Block(data));
				_length += count;
			}
		}

		public override bool CanRead
		{
			get { return true; }
		}

		/// <summary>
		/// One received chunk, read from the front; its array is released once fully read, which
		/// marks the block empty.
		/// </summary>
		private class Block
		{
			private byte[] _data;
			private int _length;
			private int _offset;

			public Block(byte[] data)
			{
				_data = data;
				_offset = 0;
				_length = _data.Length;
			}

			public int Read(byte[] data, int offset, int count)
			{
				if (count > _length)
					count = _length;

				Array.Copy(_data, _offset, data, offset, count);
				_offset += count;
				_length -= count;

				if (_length == 0)
					_data = null;

				return count;
			}

			public bool IsEmpty
			{
				get { return _data == null; }
			}
		}
	}
}
