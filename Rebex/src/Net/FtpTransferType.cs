namespace Rebex.Net
{
	/// <summary>
	/// Specifies the data transfer type.
	/// </summary>
	public enum FtpTransferType
	{
		/// <summary>
		/// ASCII type (TYPE A).
		/// </summary>
		Ascii,

		/// <summary>
		/// Binary (image) type (TYPE I).
		/// </summary>
		Binary
	}
}
