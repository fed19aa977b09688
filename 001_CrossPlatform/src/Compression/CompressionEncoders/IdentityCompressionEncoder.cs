/*
 * The "identity" content coding: the bytes are passed on unchanged.
 */
using System.Threading.Tasks;

namespace CrossPlatform.Compression.CompressionEncoders
{
    public class IdentityCompressionEncoder : ICompressionEncoder
    {
        public Task<byte[]> Encode(byte[] content)
        {
            return Task.FromResult(content);
        }
    }
}
