/*
 * Content kinds a communication message can carry. Unknown is the last value.
 */
namespace CrossPlatform.Network
{
    /// <summary>
    /// Indicates what the bytes of the message contain
    /// </summary>
    public enum CommMessageContentType
    {
        Text = 0,
        Binary,
        Html,
        Xml,
        Json,
        Image,
        Video,
        Audio,
        Pdf,
        UrlEncodedFormData,
        Multipart,
        /// <summary>
        /// MediaTypeToCommMessageContentType returns UrlEncodedFormData but maps every multipart
        /// type to Multipart, never MultipartFormData.
        /// </summary>
        MultipartFormData,
        Unknown
    }
}
