using System;

namespace Rebex.Net
{
	/// <summary>
	/// Provides data for the <see cref="Ftp.TransferProgress"/> event.
	/// </summary>
	public class FtpTransferProgressEventArgs: EventArgs
	{
		/// <summary>
		/// Private variable for properties.
		/// </summary>
		int _bytesSinceLastEvent;

		/// <summary>
		/// Private variable for properties.
		/// </summary>
		long _bytesTransfered;

		/// <summary>
		/// Private variable for properties.
		/// </summary>
		FtpTransferState _state;

		/// <summary>
		/// Constructor with state info.
		/// </summary>
		/// <param name="state">Transfer state (sending, receiving).</param>
		/// <param name="bytesTransfered">Total bytes transfered since state began.</param>
		public FtpTransferProgressEventArgs(FtpTransferState state, long bytesTransfered)
		{
			this._state = state;
			// In the None state both counts are zero, whatever was passed.
			if (state == FtpTransferState.None)
			{
			    _bytesTransfered = 0;
				_bytesSinceLastEvent = 0;
			}
			else
			{
			    _bytesTransfered = bytesTransfered;
				// This constructor always reports zero bytes since the last event.
				_bytesSinceLastEvent = 0;
			}
		}

		/// <summary>
		/// Constructor with state info.
		/// </summary>
		/// <param name="state">Transfer state (sending, receiving).</param>
		/// <param name="bytesTransfered">Total bytes transfered since state began.</param>
		/// <param name="bytesSinceLastEvent">Bytes transfered since last update.</param>
		public FtpTransferProgressEventArgs(FtpTransferState state, long bytesTransfered, int bytesSinceLastEvent)
		{
			this._state = state;
			if (state == FtpTransferState.None)
			{
				_bytesTransfered = 0;
				_bytesSinceLastEvent = 0;
			}
			else
			{
				_bytesTransfered = bytesTransfered;
				_bytesSinceLastEvent = bytesSinceLastEvent;
			}
		}

		/// <summary>
		/// Get the number of bytes that have been transfered since the last event.
		/// </summary>
		public long BytesSinceLastEvent
		{
			// The int count is widened to long here.
			get 
			{
				return _bytesSinceLastEvent;
			}
		}

		/// <summary>
		/// Get the number of bytes that have been transfered since this state began.
		/// </summary>
		public long BytesTransfered
		{
			get 
			{
				return _bytesTransfered;
			}
		}

		/// <summary>
		/// Gets transfer state (sending, receiving).
		/// </summary>
		public FtpTransferState State
		{
			get 
			{
				return _state;
			}
		}
	}
}
