namespace CrossPlatform.Network
{
    public class IPInterface
    {
        private System.Guid _adapterId;

        /// <summary>
        /// Adapter ID data column
        /// </summary>
        public System.Guid AdapterId
        {
            get { return _adapterId; }
            set { _adapterId = value; }
        }

        /// <summary>
        /// Display name for the view
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (AdapterId != System.Guid.Empty)
                {
                    return string.Format("{0} - {1}{2}", this.IPAddress, this.InterfaceType, this.IsInternetInterface ? " (internet)" : "");
                }
                else
                {
                    return "All interfaces";
                }
            }
        }

        /// <summary>
        /// The IP Address component in an interface
        /// </summary>
        public string IPAddress { get; set; }

        /// <summary>
        /// Type of interface
        /// </summary>
        public string InterfaceType { get; set; }

        /// <summary>
        /// Whether the interface is an internet connection
        /// </summary>
        public bool IsInternetInterface { get; set; }

        /// <summary>
        /// Returns the string description for an IANA interface type
        /// </summary>
        /// <param name="ianaInterfaceType">IANA interface type info</param>
        /// <returns>String description of the interface</returns>
        public static string IanaInterfaceTypeToString(uint ianaInterfaceType)
        {
            string info = "Unspecified interface";
            switch (ianaInterfaceType)
            {
                case 6:
                    // IANA_INTERFACE_TYPE_ETHERNET
                    info = "Ethernet";
                    break;
                case 23:
                    // IANA_INTERFACE_TYPE_PPP
                    info = "PPP";
                    break;
                case 24:
                    // IANA_INTERFACE_TYPE_LOOPBACK
                    info = "Loopback";
                    break;
                case 71:
                    // IANA_INTERFACE_TYPE_WIRELESSLAN
                    info = "Wi-Fi";
                    break;
                case 131:
                    // IANA_INTERFACE_TYPE_TUNNEL
                    info = "Tunnel";
                    break;
                case 144:
                    // IANA_INTERFACE_TYPE_IEEE1394
                    info = "Firewire";
                    break;
            }
            return info;
        }
    }
}
