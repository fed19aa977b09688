/*
 * Read-only holder for a host name, port and URL, set once through the constructor. Address
 * returns the host name as given.
 */
namespace CrossPlatform.Network
{
    public class NetworkHostEndPoint
    {
        /// <summary>
        /// No checks are made; values are stored exactly as passed.
        /// </summary>
        public NetworkHostEndPoint(string hostName, int port, string url)
        {
            _hostName = hostName;
            _port = port;
            _url = url;
        }

        private int _port;

        public int Port
        {
            get
            {
                return _port;
            }
        }

        private string _hostName;

        public string Address
        {
            get
            {
                return _hostName;
            }
        }

        private string _url;

        public string Url
        {
            get
            {
                return _url;
            }
        }
    };
}
