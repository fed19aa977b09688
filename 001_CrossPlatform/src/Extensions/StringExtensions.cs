/*
 * Converts strings into bytes, streams, enum values and substrings. The two hex parsers differ in
 * input format and in how they fail: one returns null, the other throws.
 */
using System;
using System.IO;
using CrossPlatform.Logging;

namespace CrossPlatform.Extensions
{
	public static class StringExtensions
	{
		public static byte[] HexByteTokensToByteArray(
			this string str)
		{
			// Parses space-separated hex tokens; e.g. "0A ff 1" gives {0x0A, 0xFF, 0x01}. An empty
			// string or a double space produces an empty token, which fails conversion and returns
			// null.
			string[] tokens = str.Split (' ');
			byte[] buffer;
			try {
				if (tokens.Length > 0) {
					buffer = new byte[tokens.Length];
					int index = 0;
					foreach (var item in tokens) {
						buffer [index++] = Convert.ToByte (item, 16);
					}
					return buffer;
				}
			} catch (Exception) {
			}
			return null;

		}

		public static byte[] HexBytesToByteArray(
			this string str)
		{
			// Parses unseparated digit pairs; e.g. "0aFF" gives {0x0A, 0xFF}. An odd length makes
			// the last Substring throw.
			var numChars = str.Length;
			byte[] bytes = new byte[numChars / 2];
			for (int i = 0; i < numChars; i += 2)
				bytes[i / 2] = Convert.ToByte(str.Substring(i, 2), 16);
			return bytes;
		}

		public static Stream ToStream(this string str)
		{
			// The writer is only flushed, because disposing it would close the stream. Rewinding
			// lets readers start at byte 0.
			MemoryStream stream = new MemoryStream();
			StreamWriter writer = new StreamWriter(stream);
			writer.Write(str);
			writer.Flush();
			stream.Position = 0;
			return stream;
		}

		public static string Truncate(this string value, int maxChars)
		{
			// E.g. "abcdef" with 3 gives "abc...", so the result can be longer than maxChars.
			return value.Length <= maxChars ? value : value.Substring(0, maxChars) + "...";
		}

		public static string ExtractBetweenParenthesis(this string input, int startIndex = 0)
		{
			// Pairs the first '(' at or after startIndex with the last ')' in the string. E.g.
			// "f(a(b)) x(c)" gives "a(b)) x(c". Returns null when no such pair exists.
			var indexOpenParenthesis = input.IndexOf('(', startIndex);
			if (indexOpenParenthesis != -1)
			{
				var indexClosedParenthesis = input.LastIndexOf(')');
				if (indexClosedParenthesis > indexOpenParenthesis)
				{
					return input.Substring(indexOpenParenthesis + 1, indexClosedParenthesis - indexOpenParenthesis - 1);
				}
			}

			return null;
		}

		public static string ExtractParenthesis(this string input, int startIndex = 0)
		{
			var indexOpenParenthesis = input.IndexOf('(', startIndex);
			if (indexOpenParenthesis != -1)
			{
				var indexClosedParenthesis = input.LastIndexOf(')');
				if (indexClosedParenthesis > indexOpenParenthesis)
				{
					return input.Substring(indexOpenParenthesis, indexClosedParenthesis - indexOpenParenthesis + 1);
				}
			}

			return null;
		}

		public static T EnumParse<T>(this string enumValue, bool ignoreCase = true) where T:struct
		{
			try
			{
				// Null, empty or rejected input gives default(T), the zero value. Numeric strings
				// such as "5" parse even when no member has that value.
				return string.IsNullOrEmpty(enumValue) ? default(T) : (T)Enum.Parse(typeof (T), enumValue, ignoreCase);
			}
			catch
			{
				return default(T);
			}
		}

		public static void LogInfo(this string message)
		{
			Logger.Instance.TraceEvent(TraceEventType.Information, 0, message);
		}
	}
}
