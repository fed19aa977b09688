/*
 * Bytes and text encoding used to read HTTP message heads.
 */
using System.Text;

namespace CrossPlatform.Constants
{
    public static class HttpConstants
    {
        public const byte SpaceByte = 0x20;
        public const byte CRByte = 0x0D;
        public const byte LFByte = 0x0A;
        public const byte ColonByte = 0x3A;

        /// <summary>
        /// HTTP heads are read as ISO-8859-1, one character per byte.
        /// </summary>
        public static readonly Encoding DefaultHttpEncoding = Encoding.GetEncoding("iso-8859-1");
    }
}
