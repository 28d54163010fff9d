using System.Collections;

namespace Rebex.Net
{
	/// <summary>
	/// The items of a LIST reply.
	/// </summary>
	public class FtpList : IEnumerable
	{
		private ArrayList _items = new ArrayList();

		/// <summary>
		/// Parses each raw line with <see cref="FtpItem.Parse"/>; lines that give no item are left
		/// out.
		/// </summary>
		internal FtpList(string[] rawLines)
		{
			foreach (string line in rawLines)
			{
				FtpItem item = FtpItem.Parse(line);
				if (item != null)
					_items.Add(item);
			}
		}

		/// <summary>
		/// Enumerates the <see cref="FtpItem"/> objects.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return _items.GetEnumerator();
		}
	}
}
