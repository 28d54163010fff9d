namespace Rebex.Net
{
	/// <summary>
	/// Specifies the state of a data transfer.
	/// </summary>
	public enum FtpTransferState
	{
		/// <summary>
		/// No transfer is running.
		/// </summary>
		None,

		/// <summary>
		/// Data is being downloaded.
		/// </summary>
		Downloading,

		/// <summary>
		/// Data is being uploaded.
		/// </summary>
		Uploading,

		/// <summary>
		/// The transfer has finished.
		/// </summary>
		Finished
	}
}
