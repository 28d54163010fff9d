using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Rebex.Net
{
	/// <summary>
	/// Parses the lines of a LIST reply in the Unix ("ls -l") and DOS formats.
	/// </summary>
	internal static class FtpListParse
	{
		/// <summary>
		/// drwxr-xr-x 2 owner group 4096 Dec 13 10:10 name, or with a year instead of the time;
		/// a symlink's name reads "name -> target".
		/// </summary>
		private static readonly Regex _unix = new Regex(
			@"^([-dl])\S{9}\S*\s+\d+\s+\S+\s+\S+\s+(\d+)\s+([A-Za-z]{3})\s+(\d{1,2})\s+(?:(\d{1,2}):(\d{2})|(\d{4}))\s(.+)$");

		/// <summary>
		/// 12-13-26  10:10AM  &lt;DIR&gt;  name, or the size in place of &lt;DIR&gt;.
		/// </summary>
		private static readonly Regex _dos = new Regex(
			@"^(\d{2})-(\d{2})-(\d{2}|\d{4})\s+(\d{1,2}):(\d{2})\s*([AaPp][Mm])?\s+(<DIR>|\d+)\s+(.+)$");

		/// <summary>
		/// Gives the item of a listing line, or null for a line that is no item ("total 8").
		/// </summary>
		public static FtpItem ParseListLine(string line)
		{
			Match m = _unix.Match(line);
			if (m.Success)
				return ParseUnix(m);

			m = _dos.Match(line);
			if (m.Success)
				return ParseDos(m);

			return null;
		}

		private static FtpItem ParseUnix(Match m)
		{
			int month = DateTime.ParseExact(m.Groups[3].Value, "MMM", CultureInfo.InvariantCulture).Month;
			int day = int.Parse(m.Groups[4].Value);
			DateTime modified;
			if (m.Groups[7].Success)
			{
				modified = new DateTime(int.Parse(m.Groups[7].Value), month, day);
			}
			else
			{
				// A time instead of a year means within the last six months: a date ahead of
				// today belongs to last year.
				DateTime now = DateTime.Now;
				modified = new DateTime(now.Year, month, day, int.Parse(m.Groups[5].Value), int.Parse(m.Groups[6].Value), 0);
				if (modified > now.AddDays(1))
					modified = modified.AddYears(-1);
			}

			string name = m.Groups[8].Value;
			string target = null;
			FtpItemType type = FtpItemType.File;
			switch (m.Groups[1].Value)
			{
				case "d":
					type = FtpItemType.Directory;
					break;
				case "l":
					type = FtpItemType.Symlink;
					int arrow = name.IndexOf(" -> ");
					target = "";
					if (arrow >= 0)
					{
						target = name.Substring(arrow + 4);
						name = name.Substring(0, arrow);
					}
					break;
			}

			return new FtpItem(FtpItemSystem.Unix, name, long.Parse(m.Groups[2].Value), type, modified, target);
		}

		private static FtpItem ParseDos(Match m)
		{
			int year = int.Parse(m.Groups[3].Value);
			if (year < 100)
				year += (year < 70) ? 2000 : 1900;

			int hour = int.Parse(m.Groups[4].Value);
			if (m.Groups[6].Success)
			{
				bool pm = m.Groups[6].Value.ToUpperInvariant() == "PM";
				hour = hour % 12 + (pm ? 12 : 0);
			}
			DateTime modified = new DateTime(year, int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), hour, int.Parse(m.Groups[5].Value), 0);

			bool directory = m.Groups[7].Value == "<DIR>";
			return new FtpItem(FtpItemSystem.Dos, m.Groups[8].Value,
				directory ? 0 : long.Parse(m.Groups[7].Value),
				directory ? FtpItemType.Directory : FtpItemType.File, modified, null);
		}
	}
}
