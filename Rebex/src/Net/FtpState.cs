namespace Rebex.Net
{
	/// <summary>
	/// Specifies the state of the <see cref="Ftp"/> object.
	/// </summary>
	public enum FtpState
	{
		/// <summary>
		/// Not connected to any server.
		/// </summary>
		Disconnected,

		/// <summary>
		/// Connecting to the server.
		/// </summary>
		Connecting,

		/// <summary>
		/// Connected and waiting for a command.
		/// </summary>
		Ready,

		/// <summary>
		/// Sending a command to the server.
		/// </summary>
		Sending,

		/// <summary>
		/// Reading the server's response.
		/// </summary>
		Reading,

		/// <summary>
		/// The server waits for a further command (after an intermediate reply).
		/// </summary>
		Processing,

		/// <summary>
		/// The object has been disposed.
		/// </summary>
		Disposed
	}
}
