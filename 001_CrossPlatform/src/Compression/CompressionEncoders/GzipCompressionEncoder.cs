/*
 * Encodes bytes with the "gzip" content coding.
 */
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace CrossPlatform.Compression.CompressionEncoders
{
    public class GzipCompressionEncoder : ICompressionEncoder
    {
        public async Task<byte[]> Encode(byte[] content)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress, true))
                {
                    await gzip.WriteAsync(content, 0, content.Length);
                }
                return output.ToArray();
            }
        }
    }
}
