namespace Rebex.Net
{
	/// <summary>
	/// Specifies the listing format an <see cref="FtpItem"/> was parsed from.
	/// </summary>
	public enum FtpItemSystem
	{
		/// <summary>
		/// Not known.
		/// </summary>
		Unknown,

		/// <summary>
		/// Supplied by an <see cref="FtpItem.ItemParse"/> handler.
		/// </summary>
		Custom,

		/// <summary>
		/// A Unix "ls -l" line.
		/// </summary>
		Unix,

		/// <summary>
		/// A DOS/Windows line.
		/// </summary>
		Dos
	}
}
