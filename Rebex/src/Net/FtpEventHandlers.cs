namespace Rebex.Net
{
	/// <summary>
	/// Handles <see cref="Ftp.CommandSent"/>.
	/// </summary>
	public delegate void FtpCommandSentEventHandler(object sender, FtpCommandSentEventArgs e);

	/// <summary>
	/// Handles <see cref="Ftp.ResponseRead"/>.
	/// </summary>
	public delegate void FtpResponseReadEventHandler(object sender, FtpResponseReadEventArgs e);

	/// <summary>
	/// Handles <see cref="Ftp.StateChanged"/>.
	/// </summary>
	public delegate void FtpStateChangedEventHandler(object sender, FtpStateChangedEventArgs e);

	/// <summary>
	/// Handles <see cref="Ftp.TransferProgress"/>.
	/// </summary>
	public delegate void FtpTransferProgressEventHandler(object sender, FtpTransferProgressEventArgs e);

	/// <summary>
	/// Handles <see cref="FtpItem.ItemParse"/>.
	/// </summary>
	public delegate void FtpItemParseEventHandler(object sender, FtpItemParseEventArgs e);
}
