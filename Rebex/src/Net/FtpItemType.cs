namespace Rebex.Net
{
	/// <summary>
	/// Specifies the type of an <see cref="FtpItem"/>.
	/// </summary>
	public enum FtpItemType
	{
		/// <summary>
		/// A file.
		/// </summary>
		File,

		/// <summary>
		/// A directory.
		/// </summary>
		Directory,

		/// <summary>
		/// A symbolic link.
		/// </summary>
		Symlink
	}
}
