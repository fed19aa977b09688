/*
 * Content kinds a communication message can carry. Unknown is the last value.
 */
namespace CrossPlatform.Network
{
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
        Unknown
    }
}
