using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Rebex.Net
{
	/// <summary>
	/// Reads the values out of the server's replies and data.
	/// </summary>
	internal static class FtpParse
	{
		private static FtpException CannotParse(string command)
		{
			return new FtpException(Messages.GetString(typeof(FtpStrings), "CannotParse", command), FtpExceptionStatus.ServerProtocolViolation);
		}

		/// <summary>
		/// Gives the text after the code of the reply's first line. "215 UNIX Type: L8" gives
		/// "UNIX Type: L8".
		/// </summary>
		public static string ParseDescription(string raw)
		{
			int end = raw.IndexOf("\r\n");
			if (end < 0)
				end = raw.Length;
			return raw.Substring(4, end - 4).Trim();
		}

		/// <summary>
		/// Gives "h1,h2,h3,h4,p1,p2" of the endpoint, as PORT takes it.
		/// </summary>
		public static string EndPointToString(IPEndPoint endPoint)
		{
			return endPoint.Address.ToString().Replace('.', ',') + "," + (endPoint.Port >> 8) + "," + (endPoint.Port & 0xff);
		}

		/// <summary>
		/// Gives the number of a SIZE reply: "213 1234" gives 1234.
		/// </summary>
		public static long ParseFileLength(string raw)
		{
			long length;
			if (!long.TryParse(ParseDescription(raw), NumberStyles.None, CultureInfo.InvariantCulture, out length))
				throw CannotParse("SIZE");
			return length;
		}

		/// <summary>
		/// Gives the time of an MDTM reply ("213 YYYYMMDDHHMMSS[.sss]") as a UTC time.
		/// </summary>
		public static DateTime ParseMdtm(string raw)
		{
			string text = ParseDescription(raw);
			DateTime time;
			if (text.Length < 14 || !DateTime.TryParseExact(text.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture,
				DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time))
				throw CannotParse("MDTM");
			return time;
		}

		/// <summary>
		/// Gives the quoted path of a 257 reply ("" inside the quotes stands for one quote), or
		/// null when there is none.
		/// </summary>
		public static string ParseReplyDirectory(string raw)
		{
			int start = raw.IndexOf('"');
			if (start < 0)
				return null;

			StringBuilder path = new StringBuilder();
			for (int i = start + 1; i < raw.Length; i++)
			{
				if (raw[i] != '"')
				{
					path.Append(raw[i]);
				}
				else if (i + 1 < raw.Length && raw[i + 1] == '"')
				{
					path.Append('"');
					i++;
				}
				else
				{
					return path.ToString();
				}
			}
			return null;
		}

		/// <summary>
		/// Gives the data address of a 227 reply, "(h1,h2,h3,h4,p1,p2)". Where the reply's address
		/// is unusable (0.0.0.0) the control connection's remote address is taken.
		/// </summary>
		public static IPEndPoint ParseResponseEndPoint(string raw, IPEndPoint controlEndPoint)
		{
			Match m = Regex.Match(raw, @"(\d+),(\d+),(\d+),(\d+),(\d+),(\d+)");
			IPAddress address;
			if (!m.Success || !IPAddress.TryParse(m.Groups[1].Value + "." + m.Groups[2].Value + "." + m.Groups[3].Value + "." + m.Groups[4].Value, out address))
				throw CannotParse("PASV");

			if (address.Equals(IPAddress.Any))
				address = controlEndPoint.Address;
			return new IPEndPoint(address, int.Parse(m.Groups[5].Value) * 256 + int.Parse(m.Groups[6].Value));
		}

		/// <summary>
		/// Splits listing data, decoded with the session's encoding, into its lines; empty lines
		/// are left out.
		/// </summary>
		public static string[] SplitRawList(Encoding encoding, MemoryStream data)
		{
			return encoding.GetString(data.GetBuffer(), 0, (int)data.Length).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Gives the file name of a STOU reply, "FILE: name" (RFC 1123), or null when there is none.
		/// </summary>
		public static string ParseStoreUniqueFile(string description)
		{
			int index = description.IndexOf("FILE:", StringComparison.OrdinalIgnoreCase);
			if (index < 0)
				return null;
			return description.Substring(index + 5).Trim();
		}
	}
}
