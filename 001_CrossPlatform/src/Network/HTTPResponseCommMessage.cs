/*
 * Serializes an HTTP/1.1 response into raw bytes: a status line, headers and a blank line in
 * UTF-8, followed by the body. ToBytesAsync chooses one of two paths for the body. Plain bytes go
 * through BytesContentToBytesAsync, which compresses them according to a Content-Encoding header.
 * A list of parts is built by MultipartContentToBytesAsync with a fresh Guid boundary, recursing
 * into nested multipart parts. The body is built before the headers so that its final length can
 * be written as Content-Length when no such header was given.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using CrossPlatform.Extensions;
using CrossPlatform.Compression.CompressionEncoders;
using CrossPlatform.Constants;
using CrossPlatform.Logging;

namespace CrossPlatform.Network
{
    public class HTTPResponseCommMessage : HTTPCommMessage
    {
        /// <summary>
        /// Indicates whether this object represents a communication request or response
        /// </summary>
        public override bool IsRequest
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The response status code
        /// </summary>
        public int StatusCode { get; set; }

        /// <summary>
        /// Optional phrase describing the status code
        /// </summary>
        public string ReasonPhrase { get; set; }

        /// <summary>
        /// Convert this object to array of bytes
        /// </summary>
        /// <returns>Array of bytes representing the whole object</returns>
        public async Task<byte[]> ToBytesAsync()
        {
            // Stays null when the content has neither bytes nor parts; the response is then
            // header-only and gets no Content-Length.
            byte[] messageBytes = null;
            var mpBoundary = "";

            if (Content.Bytes != null)
            {
                messageBytes = await BytesContentToBytesAsync(Content);
            }
            else if (Content.MultipartContent != null)
            {
                // The same boundary must appear in the Content-Type header and between the parts,
                // so it is generated before either is written.
                mpBoundary = Guid.NewGuid().ToString();
                messageBytes = await MultipartContentToBytesAsync(Content.MultipartContent, mpBoundary);
            }

            var sb = new StringBuilder();
            // Writes the status line; for example, StatusCode 404 with ReasonPhrase "Not Found"
            // gives "HTTP/1.1 404 Not Found".
            sb.Append(string.Format("HTTP/1.1 {0} {1}\r\n", this.StatusCode, this.ReasonPhrase));
            bool hasContentLengthHeader = false;
            foreach (var header in this.Headers)
            {
                // For a multipart body, a message-level Content-Type is skipped because the one
                // carrying the boundary comes from the content headers. This comparison is
                // case-sensitive.
                if (this.Content.MultipartContent != null && header.Key == "Content-Type")
                    continue;
                sb.Append(header.Key);
                sb.Append(": ");
                sb.Append(header.Value);
                sb.Append("\r\n");

                // Records a supplied Content-Length in either header set so that a second one is
                // not added below.
                if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                    hasContentLengthHeader = true;
            }

            foreach (var header in this.Content.ContentHeaders)
            {
                sb.Append(header.Key);
                sb.Append(": ");
                sb.Append(header.Value);
                // Appends the generated boundary to a multipart Content-Type, as in
                // "multipart/mixed; boundary=" followed by the Guid.
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) &&
                    header.Value.StartsWith("multipart", StringComparison.OrdinalIgnoreCase))
                {
                    sb.Append("; boundary=");
                    sb.Append(mpBoundary);
                }
                sb.Append("\r\n");

                if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                    hasContentLengthHeader = true;
            }

            // Adds Content-Length only when neither header set supplied one. It counts the bytes
            // after compression, so a 120-byte compressed body gives "Content-Length: 120".
            if (messageBytes != null && !hasContentLengthHeader)
            {
                sb.Append("Content-Length: ");
                sb.Append(messageBytes.Length);
                sb.Append("\r\n");
            }

            // Adds a default Server header unless a message header has exactly the key "Server".
            if (!this.Headers.Exists(p => p.Key == "Server"))
                sb.Append("Server: TestExpert/1.0\r\n");

            // The empty line ends the header block.
            sb.Append("\r\n");

            var headerBytes = Encoding.UTF8.GetBytes(sb.ToString());

            // The body bytes follow the header bytes directly.
            if (messageBytes != null)
                return headerBytes.Concat(messageBytes);

            return headerBytes;
        }

        private async Task<byte[]> BytesContentToBytesAsync(CommMessageContent content)
        {
            var bytesContent = content.Bytes;
            var outcome = bytesContent;

            // The content's own Content-Encoding takes precedence; the message headers are
            // searched only when the content has none. A default KeyValuePair, with a null key,
            // means not found.
            var contentEncodingHeader = content.ContentHeaders.FirstOrDefault(p => p.Key == "Content-Encoding");
            if (contentEncodingHeader.Equals(default(KeyValuePair<string, string>)))
            {
                contentEncodingHeader = Headers.FirstOrDefault(p => p.Key == "Content-Encoding");
            }

            if (!contentEncodingHeader.Equals(default(KeyValuePair<string, string>)))
            {
                // A value such as "gzip, deflate" splits into "gzip" and " deflate", keeping the
                // space, and the whole list goes to the encoder factory. Without any
                // Content-Encoding header the bytes are returned unchanged.
                var encodingTypes = contentEncodingHeader.Value.Split(',');
                if (encodingTypes.Length > 0)
                {
                    outcome = await CompressionEncodersFactory.Instance.GetEncoder(encodingTypes).Encode(bytesContent);
                }
            }

            return outcome;
        }

        private async Task<byte[]> MultipartContentToBytesAsync(
            IList<CommMessageContent> mpContent,
            string mpBoundary)
        {
            var contentBytes = new List<byte>();

            // Each part starts with "--" plus the boundary; the same bytes, followed by "--",
            // close the body.
            var boundaryBytes = Encoding.UTF8.GetBytes(string.Format("--{0}", mpBoundary));

            foreach (var entity in mpContent)
            {
                contentBytes.AddRange(boundaryBytes);

                var sb = new StringBuilder();
                // CRLF ends the boundary line, then come the part's headers, then an empty line
                // before the part body.
                sb.Append("\r\n");
                foreach (var header in entity.ContentHeaders)
                {
                    sb.Append(header.Key);
                    sb.Append(": ");
                    sb.Append(header.Value);
                    if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) &&
                        header.Value.StartsWith("multipart", StringComparison.OrdinalIgnoreCase))
                    {
                        // A nested multipart part gets a fresh boundary for the recursive call
                        // below. This level's separators were fixed in boundaryBytes before the
                        // loop, so they are unaffected.
                        mpBoundary = Guid.NewGuid().ToString();
                        sb.Append("; boundary=");
                        sb.Append(mpBoundary);
                    }
                    sb.Append("\r\n");
                }
                sb.Append("\r\n");

                var headerBytes = Encoding.UTF8.GetBytes(sb.ToString());

                contentBytes.AddRange(headerBytes);

                byte[] bytesContent = null;

                switch (entity.ContentType)
                {
                    case CommMessageContentType.Multipart:
                        {
                            // The recursive call produces the nested body with its own opening and
                            // closing boundary lines.
                            bytesContent = await MultipartContentToBytesAsync(entity.MultipartContent, mpBoundary);
                            break;
                        }

                    default:
                        {
                            bytesContent = await BytesContentToBytesAsync(entity);
                            break;
                        }
                }

                // A null part body is written as empty.
                contentBytes.AddRange(bytesContent ?? new byte[0]);

                // Non-multipart parts end with CRLF before the next boundary. A nested multipart
                // part already ends with its closing "--" and CRLF.
                if (entity.ContentType != CommMessageContentType.Multipart)
                {
                    contentBytes.Add(HttpConstants.CRByte);
                    contentBytes.Add(HttpConstants.LFByte);
                }
            }

            // Closing delimiter: with boundary B and one part, the body reads "--B", CRLF,
            // headers, blank line, body, CRLF, then "--B--" and CRLF.
            contentBytes.AddRange(boundaryBytes);

            contentBytes.AddRange(Encoding.UTF8.GetBytes("--\r\n"));

            return contentBytes.ToArray();
        }
    }
}
