/*
 * Byte-level helpers for parsing raw HTTP-style messages and binary fields. Returned offsets point
 * into the same array, with -1 for not found. FindCRLF is the line scanner the header readers
 * build on. FindHttpHeader walks lines from a given start until the blank line, FindHttpHeaderAt
 * parses a single line, and ReadNextHttpEncodedWord splits off words ended by a space or CRLF.
 */
using System;
using System.Text;
using System.Linq;
using CrossPlatform.Constants;
using CrossPlatform.Parsers;

namespace CrossPlatform.Extensions
{
	public static class ByteArrayExtensions
	{
		/// <summary>
		/// Bytes before the first space or CRLF become Word, and the bytes after the separator
		/// become RemainingBytes. E.g. "GET /a HTTP/1.1\r\n" gives "GET", and a third call gives
		/// "HTTP/1.1" with the CRLF consumed.
		/// </summary>
		public static ExtractedWord ReadNextHttpEncodedWord (
			this byte[] stream)
		{
			// A lone CR stays in the word, and a CR in the last position is compared against 0
			// rather than read past the array.
			for (int index = 0; index < stream.Length; index++) {
				byte c = stream [index];
				if (c == HttpConstants.SpaceByte) {
					byte[] wordBytes = stream.Take (index).ToArray ();
					return new ExtractedWord {
						Word = HttpConstants.DefaultHttpEncoding.GetString (wordBytes, 0, wordBytes.Length),
						RemainingBytes = stream.Skip (index + 1).ToArray (),
						WordFound = true};
				} else if (c == HttpConstants.CRByte &&
					(stream.Length > index + 1 ? stream [index + 1] : 0) == HttpConstants.LFByte) {
					
					// Last word
					byte[] wordBytes = stream.Take (index).ToArray ();
					return new ExtractedWord {
						Word = HttpConstants.DefaultHttpEncoding.GetString (wordBytes, 0, wordBytes.Length),
						RemainingBytes = stream.Skip (index + 2).ToArray (),
						WordFound = true};
				}
			}

			// With no separator found, Word and WordFound keep their defaults and the whole input
			// comes back as RemainingBytes.
			return new ExtractedWord { RemainingBytes = stream };
		}
			
		/// <summary>
		/// Compares the text before each line's first colon with headerName, case-insensitively and
		/// untrimmed. On a match it returns that line's start and the value after the colon, with
		/// its leading space kept. E.g. "Host: a\r\nX-Id: 5\r\n\r\n" searched for "x-id" returns 9
		/// and " 5". With no match it returns -1 and "".
		/// </summary>
		public static int FindHttpHeader(this byte[] stream, string headerName, int index, out string headerValue)
		{
			headerValue = "";

			int start = index;
			int crlf = stream.FindCRLF(start);

			// One header line at a time, up to the empty line that ends the headers.
			while (crlf > start) {
				// Only the first colon splits name from value, so a value containing colons stays
				// whole; a line with no colon is skipped.
				for (int i = start; i < crlf; i++) {
					if (stream [i] == HttpConstants.ColonByte) {
						
						// Compare headerName
						if (string.Compare (HttpConstants.DefaultHttpEncoding.GetString (stream, start, i - start),
							    headerName, StringComparison.OrdinalIgnoreCase) == 0) {
							
							// Extract value
							headerValue = HttpConstants.DefaultHttpEncoding.GetString (stream, i + 1, crlf - i - 1);
							return start;
						}
						
						break;
					}
				}

				start = crlf + 2;
				crlf = stream.FindCRLF(start);
			}

			return -1;
		}	

		/// <summary>
		/// Parses only the line at index. It returns start with name and value filled, or index
		/// itself with both null on the empty line. It returns -1 if no CRLF follows or the line
		/// has no colon.
		/// </summary>
		public static int FindHttpHeaderAt(this byte[] stream, int index, out string headerName, out string headerValue)
		{
			headerName = null;
			headerValue = null;

			int start = index;
			int crlf = stream.FindCRLF(start);
			if (crlf == -1)
				return -1;

			if(crlf == start)
				return crlf;
			
			for (int i = start; i < crlf; i++) {
				if (stream [i] == HttpConstants.ColonByte) {
					// Extract header name and value
					headerName = HttpConstants.DefaultHttpEncoding.GetString (stream, start, i - start);
					headerValue = HttpConstants.DefaultHttpEncoding.GetString (stream, i + 1, crlf - i - 1);
					return start;
				}
			}

			return -1;
		}	

		/// <summary>
		/// Returns the CR offset of the first CR LF pair at or after index, or -1. In "ab\r\r\n"
		/// the second CR restarts the match, giving 3.
		/// </summary>
		public static int FindCRLF(this byte[] stream, int index = 0)
		{
			byte seeking = HttpConstants.CRByte;
			for (int i = index; i < stream.Length; i++) {
				if (stream [i] == seeking) {
					if (seeking == HttpConstants.LFByte)
						return i -1;
					
					seeking = HttpConstants.LFByte;
				} else {
					// A CR not followed by LF starts over.
					seeking = stream [i] == HttpConstants.CRByte ? HttpConstants.LFByte : HttpConstants.CRByte;
				}
			}
			return -1;
		}	

		/// <summary>
		/// Returns the offset of the first CR of CR LF CR LF, or -1. For "A\r\n\r\n" the second LF
		/// at 4 returns 4 - 3 = 1.
		/// </summary>
		public static int FindCRLFCRLF(this byte[] stream, int index = 0)
		{
			byte seeking = HttpConstants.CRByte;
			bool first = false;
			for (int i = index; i < stream.Length; i++) {
				if (stream [i] == seeking) {
					if (seeking == HttpConstants.LFByte) {
						if (first)
							return i - 3;

						first = true;
						seeking = HttpConstants.CRByte;
					} else {
						seeking = HttpConstants.LFByte;
					}
				} else {
					first = false;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the first full match of bytesArray at or after startIndex, or -1.
		/// lastFirstByteMatchIndex ends at the latest offset matching bytesArray[0]; e.g. it is 2
		/// when "xxa" is searched for "ab".
		/// </summary>
		public static int FindBytesArray(this byte[] stream, int startIndex, byte[] bytesArray, ref int lastFirstByteMatchIndex)
		{
			lastFirstByteMatchIndex = -1;

			for (int i = startIndex; i < stream.Length; i++) {
				if (stream [i] == bytesArray[0]) {
					
					lastFirstByteMatchIndex = i;

					if(stream.ContainsAt(i, bytesArray))
						return i;	
				}
			}

			return -1;
		}

		public static bool ContainsAt(this byte[] stream, int index, byte[] secondArray)
		{
			if (stream.Length - index >= secondArray.Length) {

				for (int j = 0; j < secondArray.Length; j++)
					if (stream [j+index] != secondArray[j])
						return false;
				
				return true;
			}

			return false;
		}
			
		/// <summary>
		/// Keeps only the low bits of ToUInt64. E.g. ToUInt16 of {1,2,3,4} big-endian gives 0x0304.
		/// </summary>
		public static Byte ToByte(this byte[] bytes, bool isBigEndian = false)
		{
			return (Byte)(bytes.ToUInt64 (isBigEndian) & Byte.MaxValue);
		}

		public static UInt16 ToUInt16(this byte[] bytes, bool isBigEndian = false)
		{
			return (UInt16)(bytes.ToUInt64 (isBigEndian) & UInt16.MaxValue);
		}

		public static UInt32 ToUInt32(this byte[] bytes, bool isBigEndian = false)
		{
			return (UInt32)(bytes.ToUInt64 (isBigEndian) & UInt32.MaxValue);
		}

		/// <summary>
		/// Takes 1 to 8 bytes, little-endian unless isBigEndian; any other length throws
		/// ArgumentException. E.g. {0x01, 0x02} gives 513 little-endian and 258 big-endian.
		/// </summary>
		public static UInt64 ToUInt64(this byte[] bytes, bool isBigEndian = false)
		{
			int length = bytes.Length;

			if (length == 0 || length > 8)
				throw new ArgumentException("Bytes array length is invalid");

			UInt64 result = 0;
			int index = 0;
			foreach(byte b in bytes) {
				int shift = (isBigEndian ? (length - index - 1) : index) * 8;
				result += (((UInt64)b) << shift);
				index ++;	
			}

			return result;
		}

		public static string ToString(this byte[] bytes, string encodingName)
		{
			return Encoding.GetEncoding (encodingName).GetString(bytes, 0, bytes.Length);
		}

		public static string ToString(this byte[] bytes, int startIndex, int length, string encodingName)
		{
			return Encoding.GetEncoding (encodingName).GetString(bytes, startIndex, length);
		}

		public static int Locate(this byte[] stream, byte[] bytesArray, int startIndex = 0) 
		{
			for (int i = startIndex; i < stream.Length; i++) {
				
				if (stream [i] == bytesArray[0] && stream.ContainsAt(i, bytesArray))
					return i;

			}

			return -1;
		}

		/// <summary>
		/// Returns a new array holding x then y; neither input is changed.
		/// </summary>
		public static byte[] Concat(this byte[] x, byte[] y)
		{
			byte[] array = new byte[x.Length + y.Length];
			int idx = 0;
			for (int i = 0; i < x.Length; i++)
				array[idx++] = x[i];
			for (int i = 0; i < y.Length; i++)
				array[idx++] = y[i];
			return array;
		}
	}
}
