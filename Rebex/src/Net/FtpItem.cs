#region Using directives

using System;
using System.Runtime.CompilerServices;

#endregion

namespace Rebex.Net
{
	/// <summary>
	/// Contains information about a file or directory.
	/// </summary>
	public class FtpItem
	{
		/// <summary>
		/// The constructor ensures the name is non-empty, the size is not negative and the type is
		/// a defined FtpItemType.
		/// </summary>
		private string _filename;
		private DateTime _lastModified;
		private long _size;
		private string _symlinkPath;
		private FtpItemSystem _system;
		private FtpItemType _type;

		/// <summary>
		/// Occurs when a raw listing line has been parsed.
		/// </summary>
		public static event FtpItemParseEventHandler ItemParse;

		/// <summary>
		/// Creates a new <see cref="FtpItem" />.
		/// </summary>
		/// <param name="filename">Filename.</param>
		/// <param name="size">Size of the file.</param>
		/// <param name="type">File type <see cref="FtpItemType"/>.</param>
		public FtpItem(string filename, long size, FtpItemType type)
			: this(filename, size, type, DateTime.Now, null)
		{
		}

		/// <summary>
		/// Creates a new <see cref="FtpItem" />.
		/// </summary>
		/// <param name="filename">Filename.</param>
		/// <param name="size">Size of the file.</param>
		/// <param name="type">File type <see cref="FtpItemType"/>.</param>
		/// <param name="lastModified">Last modified date and time.</param>
		/// <param name="symlinkPath">Contains path to symlink reference when the item is type of a symlink. Null in other case.</param>
		public FtpItem(string filename, long size, FtpItemType type, DateTime lastModified, string symlinkPath)
		{
			// Set before validation; only the internal constructor or Parse changes it from
			// Unknown.
			_system = FtpItemSystem.Unknown;

			if (filename == null)
				throw new ArgumentNullException("filename");

			if (filename.Length == 0)
				throw new ArgumentException(Messages.GetString("ArgumentEmptyString"), "filename");

			if (size < 0)
				throw new ArgumentOutOfRangeException("size");

			// Rejects numeric values cast to FtpItemType that are not declared members.
			if (!Enum.IsDefined(typeof(FtpItemType), type))
				throw new ArgumentOutOfRangeException("type");

			// A symlink must name its target; other types may still pass a path, which is kept.
			if ((type == FtpItemType.Symlink) && (symlinkPath == null))
				throw new ArgumentNullException("symlinkPath");

			_filename = filename;
			_size = size;
			_type = type;

			_lastModified = lastModified;

			_symlinkPath = symlinkPath;
		}

		internal FtpItem(FtpItemSystem system, string filename, long size, FtpItemType type, DateTime lastModified, string symlinkPath)
			: this(filename, size, type, lastModified, symlinkPath)
		{
			_system = system;
		}

		/// <summary>
		/// Parses the line to FtpItem.
		/// </summary>
		public static FtpItem Parse(string rawLine)
		{
			FtpItem item = FtpListParse.ParseListLine(rawLine);
			if (ItemParse == null)
				return item;

			FtpItemParseEventArgs e = new FtpItemParseEventArgs(rawLine, item);
			ItemParse(null, e);

			// A substituted item is tagged Custom. An item changed in place keeps the system set
			// by the built-in parser.
			if (e.Item != item)
				e.Item.ItemSystem = FtpItemSystem.Custom;

			return e.Item;
		}

		/// <summary>
		/// Gets a value indicating whether this item is a directory.
		/// </summary>
		/// <value><c>true</c> if this instance is a directory; otherwise, <c>false</c>.</value>
		public bool IsDirectory
		{
			get { return _type == FtpItemType.Directory; }
		}

		/// <summary>
		/// Gets a value indicating whether this item is a file.
		/// </summary>
		/// <value><c>true</c> if this instance is a file; otherwise, <c>false</c>.</value>
		public bool IsFile
		{
			get { return _type == FtpItemType.File; }
		}

		/// <summary>
		/// Gets a value indicating whether this item is a symlink - in this case name of item contains symlink name in first and symlink reference in second part (after " -> ").
		/// </summary>
		/// <value><c>true</c> if this instance is a symbolic link; otherwise, <c>false</c>.</value>
		public bool IsSymlink
		{
			get { return _type == FtpItemType.Symlink; }
		}

		internal FtpItemSystem ItemSystem
		{
			get { return _system; }
			set { _system = value; }
		}

		/// <summary>
		/// Gets the date and time at which the item was last modified.
		/// </summary>
		/// <returns>The date and time the file or directory was last modified.</returns>
		public DateTime Modified
		{
			get { return _lastModified; }
		}

		/// <summary>
		/// Gets the name of the file or directory.
		/// </summary>
		public string Name
		{
			get { return _filename; }
		}

		/// <summary>
		/// Gets the size of the file.
		/// </summary>
		/// <value>The size of the file.</value>
		public long Size
		{
			get { return _size; }
		}

		/// <summary>
		/// Gets the path of a file (symlink) where a symlink is a reference.
		/// This attribute shoulde be null in all cases, excluding when it is
		/// a symlink (you can check it with <see cref="IsSymlink"/>)
		/// </summary>
		/// <value>The path in symlink reference or null when item is not a symlink.</value>
		public string SymlinkPath
		{
			get { return _symlinkPath; }
		}

		/// <summary>
		/// Gets the type of the file or directory.
		/// </summary>
		/// <value>The type of the file or directory.</value>
		public FtpItemType Type
		{
			get { return _type; }
		}
	}
}
