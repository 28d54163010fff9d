using System;
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace Rebex
{
	/// <summary>
	/// Gives the texts of exceptions, filled with their arguments.
	/// </summary>
	internal class Messages
	{
		/// <summary>
		/// Texts used without a strings class, by key.
		/// </summary>
		private static readonly Hashtable _texts = new Hashtable();

		static Messages()
		{
			_texts["ArgumentEmptyHostname"] = "Host name cannot be empty.";
			_texts["ArgumentEmptyPath"] = "Path cannot be empty.";
			_texts["ArgumentEmptyString"] = "String cannot be empty.";
			_texts["ArgumentIllegalPath"] = "Illegal characters in path.";
			_texts["ArgumentInvalidOffset"] = "Offset and count do not fit the buffer.";
			_texts["ArgumentNullBuffer"] = "Buffer cannot be null.";
			_texts["ArgumentNullHostname"] = "Host name cannot be null.";
			_texts["ArgumentNullPath"] = "Path cannot be null.";
			_texts["ArgumentNullStream"] = "Stream cannot be null.";
			_texts["ArgumentUnsupportedCredential"] = "Only NetworkCredential is supported.";
			_texts["ArgumentZeroLengthCommand"] = "Command cannot be empty.";
			_texts["AsyncCallException"] = "The asynchronous call failed.";
			_texts["AsyncCallPending"] = "Another asynchronous call is pending.";
			// {0} is the name of the method.
			_texts["EndAlreadyCalled"] = "End{0} was already called for this result.";
			_texts["InvalidEndCall"] = "The result was not returned by Begin{0} of this object.";
		}

		/// <summary>
		/// Gets the text of the key, with {0}, {1}... filled from args.
		/// </summary>
		public static string GetString(string key, params object[] args)
		{
			return Format((string)_texts[key], args);
		}

		/// <summary>
		/// Gets the text held in the static field of that name of stringsClass (FtpStrings or
		/// ProxySocketStrings), with {0}, {1}... filled from args.
		/// </summary>
		public static string GetString(Type stringsClass, string key, params object[] args)
		{
			FieldInfo field = stringsClass.GetField(key, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			return Format((string)field.GetValue(null), args);
		}

		private static string Format(string text, object[] args)
		{
			if (args == null || args.Length == 0)
				return text;
			return String.Format(CultureInfo.InvariantCulture, text, args);
		}
	}
}
