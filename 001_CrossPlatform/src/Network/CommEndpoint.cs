/*
 * Describes one communication endpoint, either a listener or a client, for TCP, UDP or HTTP
 * variants, as a bindable object that can be serialized as a data contract. IsListener is fixed at
 * construction, and the Scheme string drives the derived flags that tell a settings screen which
 * fields apply. Each setter goes through SetProperty and then raises change notices for the
 * computed properties that read the same field, so bound views refresh. CopyFrom copies settings
 * between instances through those same setters.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using CrossPlatform.ComponentModel;

namespace CrossPlatform.Network
{
    /// <summary>
    /// IsReference keeps shared endpoint instances as one object when a graph is serialized.
    /// </summary>
    [DataContract(IsReference = true)]
    public class CommEndpoint : BindableBase
    {
        /// <summary>
        /// Set only by the constructors; the private setter also lets the serializer restore it.
        /// </summary>
        [DataMember]
        public bool IsListener { get; private set; }

        public bool IsClient
        {
            get { return !IsListener; }
        }

        /// <summary>
        /// Values compared in this class are "tcp" (the default), "udp", "http", "httppost" and
        /// "httprest", all case-sensitive.
        /// </summary>
        [DataMember]
        public string Scheme
        {
            get
            {
                return _scheme;
            }
            set
            {
                if (SetProperty(ref _scheme, value))
                {
                    this.OnPropertyChanged("Name");
                    this.OnPropertyChanged("TargetUri");
                    this.OnPropertyChanged("IsHttp");
                    this.OnPropertyChanged("RequiresListeningPort");
                    this.OnPropertyChanged("RequiresTargetAddressAndPort");
                    this.OnPropertyChanged("IsTcpListener");
                    this.OnPropertyChanged("IsHttpListener");
                    this.OnPropertyChanged("IsHttpPost");
                    if (value == "http" || value == "httppost" || value == "httprest")
                    {
                        if (string.IsNullOrEmpty(Url))
                            Url = "http://";
                    }
                }
            }
        }
        /// <summary>
        /// Used for the target address of non-HTTP schemes in TargetUri and UniversalTargetAddress.
        /// </summary>
        [DataMember]
        public string Host
        {
            get
            {
                return _host;
            }
            set
            {
                if (SetProperty(ref _host, value))
                {
                    this.OnPropertyChanged("Name");
                    this.OnPropertyChanged("TargetUri");
                }
            }
        }

        /// <summary>
        /// Radio-button style views of MsgFramingType: any assignment, true or false, selects that
        /// type; each getter is true only for its own number.
        /// </summary>
        public bool MsgFramingTypeAs0 { get { return MsgFramingType.Equals(0); } set { MsgFramingType = 0; } }
        public bool MsgFramingTypeAs1 { get { return MsgFramingType.Equals(1); } set { MsgFramingType = 1; } }
        public bool MsgFramingTypeAs2 { get { return MsgFramingType.Equals(2); } set { MsgFramingType = 2; } }
        public bool MsgFramingTypeAs3 { get { return MsgFramingType.Equals(3); } set { MsgFramingType = 3; } }

        /// <summary>
        /// Guid.Empty reads as all interfaces; this value is not serialized by either serializer.
        /// </summary>
        [XmlIgnoreAttribute]
        public string AdapterName
        {
            get
            {
                if (AdapterId == Guid.Empty)
                    return "[All interfaces]";
                else
                    return "[Specific interface]";
            }
        }

        /// <summary>
        /// Also changes the listener's Name, which shows AdapterName.
        /// </summary>
        [DataMember]
        public Guid AdapterId
        {
            get
            {
                return _adapterId;
            }
            set
            {
                if (SetProperty(ref _adapterId, value))
                {
                    this.OnPropertyChanged("AdapterName");
                    this.OnPropertyChanged("Name");
                    this.OnPropertyChanged("TargetUri");
                }
            }
        }

        /// <summary>
        /// Target port for clients; listeners use ListeningPort instead.
        /// </summary>
        [DataMember]
        public int Port
        {
            get
            {
                return _port;
            }
            set
            {
                if (SetProperty(ref _port, value))
                {
                    this.OnPropertyChanged("Name");
                    this.OnPropertyChanged("TargetUri");
                }
            }
        }
        /// <summary>
        /// The port that the program will listener (bind to) on if this is a listening connection.
        /// </summary>
        [DataMember]
        public int ListeningPort
        {
            get
            {
                return _listeningPort;
            }
            set
            {
                // Only Name shows ListeningPort, so it is the only dependent notified.
                if (SetProperty(ref _listeningPort, value))
                {
                    this.OnPropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// Notifies all four AsN flags, since the old and new selections both change.
        /// </summary>
        [DataMember]
        public int MsgFramingType
        {
            get
            {
                return _msgFramingType;
            }
            set
            {
                if (SetProperty(ref _msgFramingType, value))
                {
                    this.OnPropertyChanged("MsgFramingTypeAs0");
                    this.OnPropertyChanged("MsgFramingTypeAs1");
                    this.OnPropertyChanged("MsgFramingTypeAs2");
                    this.OnPropertyChanged("MsgFramingTypeAs3");
                }
            }
        }

        /// <summary>
        /// This and the length and marker settings below raise only their own change notice.
        /// </summary>
        [DataMember]
        public int LengthPosition
        {
            get
            {
                return _lengthPosition;
            }
            set
            {
                SetProperty(ref _lengthPosition, value);
            }
        }

        [DataMember]
        public int LengthSize
        {
            get
            {
                return _lengthSize;
            }
            set
            {
                SetProperty(ref _lengthSize, value);
            }
        }

        [DataMember]
        public int LengthAdjust
        {
            get
            {
                return _lengthAdjust;
            }
            set
            {
                SetProperty(ref _lengthAdjust, value);
            }
        }
        /// <summary>
        /// Stored as text; nothing in this class parses it.
        /// </summary>
        [DataMember]
        public string HeaderEndMarker
        {
            get
            {
                return _headerEndMarker;
            }
            set
            {
                SetProperty(ref _headerEndMarker, value);
            }
        }

        [DataMember]
        public string HeaderLengthRegExp
        {
            get
            {
                return _headerLengthRegExp;
            }
            set
            {
                SetProperty(ref _headerLengthRegExp, value);
            }
        }

        [DataMember]
        public string MessageEndMarker
        {
            get
            {
                return _messageEndMarker;
            }
            set
            {
                SetProperty(ref _messageEndMarker, value);
            }
        }

        /// <summary>
        /// Also false for listeners of the "udp" and other HTTP schemes.
        /// </summary>
        public bool IsTcpListener
        {
            get
            {
                return IsListener && Scheme == "tcp";
            }
        }

        public bool IsHttpListener
        {
            get
            {
                return IsListener && Scheme == "http";
            }
        }

        public bool IsHttpPost
        {
            get
            {
                return Scheme == "httppost";
            }
        }
        /// <summary>
        /// Covers every HTTP variant; IsHttpListener and IsHttpPost are narrower.
        /// </summary>
        public bool IsHttp
        {
            get
            {
                return Scheme == "httppost" || Scheme == "httprest" || Scheme == "http";
            }
        }

        /// <summary>
        /// A UDP client also needs a local port, e.g. Scheme "udp" with IsListener false gives
        /// true.
        /// </summary>
        public bool RequiresListeningPort
        {
            get
            {
                return IsListener || Scheme == "udp";
            }
        }

        /// <summary>
        /// True only for non-HTTP clients, such as a "tcp" or "udp" client.
        /// </summary>
        public bool RequiresTargetAddressAndPort
        {
            get
            {
                return !(IsListener || IsHttp);
            }
        }

        /// <summary>
        /// Depends only on IsListener, so Scheme changes do not notify it.
        /// </summary>
        public bool RequiresTargetPort
        {
            get
            {
                return !IsListener;
            }
        }

        /// <summary>
        /// Example: Scheme "tcp", Host "server", Port 5000 gives "tcp - server:5000"; HTTP schemes
        /// show "http - " followed by Url.
        /// </summary>
        public string TargetUri
        {
            get
            {
                if (Scheme == "http" || Scheme == "httppost" || Scheme == "httprest")
                    return string.Format("{0} - {1}", Scheme, Url);
                else
                    return string.Format("{0} - {1}:{2}", Scheme, Host, Port);
            }
        }

        [XmlIgnoreAttribute]
        public string Name
        {
            // Example: an "http" listener on all interfaces at port 8080 with Url "api" gives
            // "http - [All interfaces]:8080/api"; clients fall back to TargetUri.
            get
            {
                if (IsListener)
                    if (Scheme == "http")
                        return string.Format("{0} - {1}:{2}/{3}", Scheme, AdapterName, ListeningPort, Url);
                    else
                        return string.Format("{0} - {1}:{2}", Scheme, AdapterName, ListeningPort);
                else
                    return TargetUri;
            }
        }

        /// <summary>
        /// Target as a URI
        /// </summary>
        public string UniversalTargetAddress
        {
            get
            {
                if (!string.IsNullOrEmpty(Url))
                    return Url;
                else
                    return string.Format("{0}://{1}:{2}", Scheme, Host, Port);
            }
        }

        [DataMember]
        public bool GetClientCertificateFromFile
        {
            get
            {
                return _getClientCertificateFromFile;
            }
            set
            {
                SetProperty(ref _getClientCertificateFromFile, value);
            }
        }

        /// <summary>
        /// Shown in TargetUri for HTTP schemes and in Name for HTTP listeners.
        /// </summary>
        [DataMember]
        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                if (SetProperty(ref _url, value))
                {
                    this.OnPropertyChanged("Name");
                    this.OnPropertyChanged("TargetUri");
                }
            }
        }
        /// <summary>
        /// No DataMember, so the data contract serializer leaves it out.
        /// </summary>
        public IHTTPClientBehaviors.AuthenticationMode AuthenticationMode
        {
            get
            {
                return _authenticationMode;
            }
            set
            {
                SetProperty(ref _authenticationMode, value);
            }
        }

        /// <summary>
        /// Stored as plain properties and serialized like the other data members.
        /// </summary>
        [DataMember]
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                SetProperty(ref _userName, value);
            }
        }

        [DataMember]
        public string UserPassword
        {
            get
            {
                return _userPassword;
            }
            set
            {
                SetProperty(ref _userPassword, value);
            }
        }

        /// <summary>
        /// Header1 and Header2 give two optional extra name/value headers.
        /// </summary>
        [DataMember]
        public string Header1Name
        {
            get
            {
                return _header1Name;
            }
            set
            {
                SetProperty(ref _header1Name, value);
            }
        }

        [DataMember]
        public string Header1Content
        {
            get
            {
                return _header1Content;
            }
            set
            {
                SetProperty(ref _header1Content, value);
            }
        }

        [DataMember]
        public string Header2Name
        {
            get
            {
                return _header2Name;
            }
            set
            {
                SetProperty(ref _header2Name, value);
            }
        }

        [DataMember]
        public string Header2Content
        {
            get
            {
                return _header2Content;
            }
            set
            {
                SetProperty(ref _header2Content, value);
            }
        }

        /// <summary>
        /// Field initializers give new endpoints a "tcp" scheme, a one-byte length field and
        /// default hex markers.
        /// </summary>
        private string _scheme = "tcp";
        private string _host;
        private Guid _adapterId;
        private int _port;
        private int _listeningPort;
        private int _msgFramingType;

        /// <summary>
        /// offset to length field, in bytes
        /// </summary>
        private int _lengthPosition;

        /// <summary>
        /// length, in bytes
        /// </summary>
        private int _lengthSize = 1;

        /// <summary>
        /// adjustment to length field, in bytes
        /// </summary>
        private int _lengthAdjust;

        /// <summary>
        /// hex string
        /// </summary>
        private string _headerEndMarker = "0D 0A 0D 0A";

        /// <summary>
        /// Stored as text; nothing in this class applies it.
        /// </summary>
        private string _headerLengthRegExp;

        /// <summary>
        /// hex string
        /// </summary>
        private string _messageEndMarker = "7F 7F";

        #region HTTP(S)
        private string _url;
        private bool _getClientCertificateFromFile;
        private IHTTPClientBehaviors.AuthenticationMode _authenticationMode;

        private string _userName;

        private string _userPassword;

        // extra headers required?  e.g Accept=application/json
        private string _header1Name;
        private string _header1Content;
        private string _header2Name;
        private string _header2Content;
        #endregion

        /// <summary>
        /// Standard construction for deserialization.
        /// </summary>
        public CommEndpoint(bool isListener)
        {
            // The only place, besides deserialization, where IsListener is fixed.
            IsListener = isListener;
        }
        /// <summary>
        /// Standard copy construction
        /// </summary>
        public CommEndpoint(CommEndpoint src, bool isListener)
        {
            IsListener = isListener;
            // Runs after IsListener is set, so any setter notices already reflect the final role.
            CopyFrom(src);
        }

        public void CopyFrom(CommEndpoint src)
        {
            this.AdapterId = src.AdapterId;
            this.AuthenticationMode = src.AuthenticationMode;
            this.GetClientCertificateFromFile = src.GetClientCertificateFromFile;
            this.Header1Content = src.Header1Content;
            this.Header1Name = src.Header1Name;
            this.Header2Content = src.Header2Content;
            this.Header2Name = src.Header2Name;
            this.HeaderEndMarker = src.HeaderEndMarker;
            this.HeaderLengthRegExp = src.HeaderLengthRegExp;
            this.Host = src.Host;
            this.LengthAdjust = src.LengthAdjust;
            this.LengthPosition = src.LengthPosition;
            this.LengthSize = src.LengthSize;
            this.ListeningPort = src.ListeningPort;
            this.MessageEndMarker = src.MessageEndMarker;
            this.MsgFramingType = src.MsgFramingType;
            this.Port = src.Port;
            this.Scheme = src.Scheme;
            this.Url = src.Url;
            this.UserName = src.UserName;
            this.UserPassword = src.UserPassword;
        }
    }
}
