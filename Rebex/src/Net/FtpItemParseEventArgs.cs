#region Using directives

using System;

#endregion

namespace Rebex.Net
{
	/// <summary>
	/// Provides information about an item being parsed.
	/// </summary>
	public class FtpItemParseEventArgs : EventArgs
	{
		/// <summary>
		/// A handler can replace this item; Parse returns whatever is here after the event.
		/// </summary>
		private FtpItem _item;
		private string _rawLine;

		/// <summary>
		/// Creates a new instance of <see cref="FtpItemParseEventArgs"/>.
		/// </summary>
		public FtpItemParseEventArgs(string rawLine, FtpItem item)
		{
			_rawLine = rawLine;
			_item = item;
		}

		/// <summary>
		/// FtpItem being parsed, which the event hander can modify.
		/// </summary>
		public FtpItem Item
		{
			get { return _item; }
			set { _item = value; }
		}

		/// <summary>
		/// Raw line being parsed.
		/// </summary>
		public string RawLine
		{
			get { return _rawLine; }
		}
	}
}
