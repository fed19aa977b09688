namespace CrossPlatform.Network
{
    public class IHTTPClientBehaviors
    {
        public int CacheReadBehavior { get; set; }

        public int CacheWriteBehavior { get; set; }

        /// <summary>
        /// Indicates whether to automatically follow redirect responses
        /// </summary>
        public bool DontAllowAutoRedirect { get; set; }

        /// <summary>
        /// Indicates the supported authentication method
        /// </summary>
        public AuthenticationMode AuthMode { get; set; }

        /// <summary>
        /// Auth mode indicator
        /// </summary>
        public enum AuthenticationMode
        {
            /// <summary>
            /// Authentication using system default method
            /// </summary>
            Default,

            /// <summary>
            /// No authentication
            /// </summary>
            None,

            /// <summary>
            /// Basic authentication
            /// </summary>
            Basic,

            /// <summary>
            /// Digest authentication
            /// </summary>
            Digest
        }
    }
}
