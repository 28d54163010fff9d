using System;

namespace Rebex.Net
{
	/// <summary>
	/// Provides data for the <see cref="Ftp.StateChanged"/> event.
	/// </summary>
	public class FtpStateChangedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Private variable for properties.
		/// </summary>
		private FtpState _newState, _oldState;

		/// <summary>
		/// Constructor with state info.
		/// </summary>
		/// <param name="oldState">The old sate.</param>
		/// <param name="newState">The new state.</param>
		public FtpStateChangedEventArgs(FtpState oldState, FtpState newState) 
		{
			// Both states are stored as given, with no check that they differ or that the change
			// is allowed.
			_oldState = oldState;
			_newState = newState;
		}
        
		/// <summary>
		/// The new FTP State.
		/// </summary>
		public FtpState NewState 
		{
			get 
			{
				return _newState;
			}
		}

		/// <summary>
		/// The previous FTP state.
		/// </summary>
		public FtpState OldState 
		{
			get 
			{
				return _oldState;
			}
		}
	}
}
