/*
 * Pairs a parsed word with the bytes left after it.
 */
namespace CrossPlatform.Parsers
{
	public struct ExtractedWord
	{
		public string Word { get; set; }

		public byte[] RemainingBytes { get; set; }

		public bool WordFound { get; set; }
	}
}
