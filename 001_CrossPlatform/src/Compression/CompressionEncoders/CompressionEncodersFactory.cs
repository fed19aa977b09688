/*
 * Gives the encoder for the codings of a Content-Encoding header, split on ','. The codings are
 * applied in the order listed; a coding it does not know (and "identity") leaves the bytes as
 * they are.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CrossPlatform.Compression.CompressionEncoders
{
    public class CompressionEncodersFactory
    {
        public static CompressionEncodersFactory Instance { get; } = new CompressionEncodersFactory();

        public ICompressionEncoder GetEncoder(string[] encodingNames)
        {
            var encoders = new List<ICompressionEncoder>();
            foreach (var name in encodingNames)
            {
                switch (name.Trim().ToLowerInvariant())
                {
                    case "gzip":
                    case "x-gzip":
                        encoders.Add(new GzipCompressionEncoder());
                        break;
                    case "deflate":
                        encoders.Add(new DeflateCompressionEncoder());
                        break;
                    default:
                        encoders.Add(new IdentityCompressionEncoder());
                        break;
                }
            }
            return encoders.Count == 1 ? encoders[0] : new EncodersChain(encoders);
        }

        private class EncodersChain : ICompressionEncoder
        {
            private readonly List<ICompressionEncoder> _encoders;

            public EncodersChain(List<ICompressionEncoder> encoders)
            {
                _encoders = encoders;
            }

            public async Task<byte[]> Encode(byte[] content)
            {
                foreach (var encoder in _encoders)
                {
                    content = await encoder.Encode(content);
                }
                return content;
            }
        }
    }
}
