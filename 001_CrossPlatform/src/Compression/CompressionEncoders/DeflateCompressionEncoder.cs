/*
 * Encodes bytes with the "deflate" content coding (a zlib stream: header, deflate data, Adler-32).
 */
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace CrossPlatform.Compression.CompressionEncoders
{
    public class DeflateCompressionEncoder : ICompressionEncoder
    {
        public async Task<byte[]> Encode(byte[] content)
        {
            using (var output = new MemoryStream())
            {
                // zlib header: deflate with a 32K window, default compression, no dictionary.
                output.WriteByte(0x78);
                output.WriteByte(0x9C);
                using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
                {
                    await deflate.WriteAsync(content, 0, content.Length);
                }
                var adler = Adler32(content);
                output.WriteByte((byte)(adler >> 24));
                output.WriteByte((byte)(adler >> 16));
                output.WriteByte((byte)(adler >> 8));
                output.WriteByte((byte)adler);
                return output.ToArray();
            }
        }

        private static uint Adler32(byte[] content)
        {
            uint a = 1, b = 0;
            foreach (var c in content)
            {
                a = (a + c) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }
    }
}
