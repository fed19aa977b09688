/*
 * Contract for encoding a byte array asynchronously into new bytes.
 */
using System.Threading.Tasks;

namespace CrossPlatform.Compression.CompressionEncoders
{
    public interface ICompressionEncoder
    {
        Task<byte[]> Encode(byte[] content);
    }
}
