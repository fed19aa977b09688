/*
 * Models messages exchanged over an endpoint: a content tree (raw bytes, decoded form fields, or
 * nested parts) and HTTP request and response data with headers and credentials. Static helpers
 * classify a media-type string into a CommMessageContentType and decode URL-encoded form data into
 * key/value pairs. HTTPRequestCommMessage adds a method and an absolute Uri built from a URL and a
 * query string.
 */
using System;
using System.Collections.Generic;

namespace CrossPlatform.Network
{
    /// <summary>
    /// One part of a message; which of Bytes, UrlEncodedFormDataContent and MultipartContent is
    /// filled depends on ContentType.
    /// </summary>
    public class CommMessageContent
    {
		public string Name { get; set; }
		public string FileName { get; set; }
		public uint Size { get; set; }		
		public CommMessageContentType ContentType { get; set; }
		public string ContentDispositionValue { get; set; }

		public List<KeyValuePair<string, string>> ContentHeaders { get; set; }

		public byte[] Bytes { get; set; }
		public List<KeyValuePair<string, string>> UrlEncodedFormDataContent { get; set; }
        public List<CommMessageContent> MultipartContent { get; set; }
	}

    public class CommMessage
    {
        public virtual string Name { get; set; }
        public CommMessageContent Content { get; set; }
	}

	/// <summary>
	/// A (partial) HTTP request or response
	/// </summary>
	public class HTTPCommMessage : CommMessage
	{
		/// <summary>
		/// Lets code tell requests from responses without type checks; HTTPRequestCommMessage
		/// overrides it to true.
		/// </summary>
		public virtual bool IsRequest { get { return false; } }

		public override string Name { get; set; }

		public string UserName { get; set; }

		public string Password { get; set; }

		public IHTTPClientBehaviors.AuthenticationMode AuthMode { get; set; } 

		/// <summary>
		/// Starts as an empty list, so headers can be added straight away; the setter may replace
		/// it with null.
		/// </summary>
		private List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
		public List<KeyValuePair<string, string>> Headers
		{
			get
			{
				return _headers;
			}
			set
			{
				_headers = value;
			}
		}

		/// <summary>
		/// Matching is case-sensitive, and input without '/' gives Binary with an empty subtype; a
		/// null input throws NullReferenceException at IndexOf.
		/// </summary>
		public static CommMessageContentType MediaTypeToCommMessageContentType(string mediaTypeStr, out string subTypeStr)
		{
			subTypeStr = "";
			int separatorPosn = mediaTypeStr.IndexOf('/');
			if (separatorPosn != -1)
			{
                string typeStr = mediaTypeStr.Substring(0, separatorPosn);
				switch (typeStr)
				{
					case "image": return CommMessageContentType.Image;
					case "audio": return CommMessageContentType.Audio;
					case "application":
						if (separatorPosn + 1 < mediaTypeStr.Length)
						{
                            string rhs = mediaTypeStr.Substring(separatorPosn + 1);
							// Keeps the subtype up to the first ';', e.g. "application/json; charset=utf-8"
							// gives "json" and Json.
							subTypeStr = rhs.Split(';')[0];
							switch (subTypeStr)
							{
								case "x-www-form-urlencoded":
									return CommMessageContentType.UrlEncodedFormData;

								case "json":
									return CommMessageContentType.Json;

								case "pdf":
									return CommMessageContentType.Pdf;

								case "octet-stream":
									return CommMessageContentType.Binary;
							}

							// Example: "application/xhtml+xml" ends with "xml", so it maps to Xml;
							// other application subtypes fall back to Binary.
							if (subTypeStr.StartsWith("xml") || subTypeStr.EndsWith("xml"))
							{
								// e.g. application/xhtml+xml
								return CommMessageContentType.Xml;
							}
						}
						return CommMessageContentType.Binary;

					case "text":
						if (separatorPosn + 1 < mediaTypeStr.Length)
						{
                            string rhs = mediaTypeStr.Substring(separatorPosn + 1);
							subTypeStr = rhs.Split(';')[0];
							switch (subTypeStr)
							{
								case "xml":
									return CommMessageContentType.Xml;
								case "html":
									return CommMessageContentType.Html;
							}
						}
						return CommMessageContentType.Text;

					case "multipart":
						if (separatorPosn + 1 < mediaTypeStr.Length)
						{
                            string rhs = mediaTypeStr.Substring(separatorPosn + 1);
							// Cuts parameters at ';', e.g. "multipart/form-data; boundary=x" gives
							// subtype "form-data" and Multipart.
							subTypeStr = rhs.Split(';')[0];
						}
						return CommMessageContentType.Multipart;
				}
			}
			return CommMessageContentType.Binary;
		}
		/// <summary>
		/// Example: "a=1&amp;b&amp;c=x%20y" gives (a,"1"), (b,""), (c,"x y"); null gives an empty
		/// list, while an empty string gives one ("","") pair.
		/// </summary>
		public static List<KeyValuePair<string, string>> DecodeUrlEncodedAttributeValuePairsString(string str)
		{
		    var items = new List<KeyValuePair<string, string>>();
			if (str != null)
			{
				string[] parameterStringsArray = str.Split('&');
				foreach (string assignmentStr in parameterStringsArray)
				{
					string[] assignmentParts = assignmentStr.Split('=');
					// Only the value is URL-decoded; a pair with more than one '=' such as "a=b=c"
					// gets an empty value.
					string paramValue = (assignmentParts.Length == 2) ? System.Net.WebUtility.UrlDecode(assignmentParts[1]) : "";
					items.Add(new KeyValuePair<string, string>(assignmentParts[0], paramValue));
				}
			}
			return items;
		}
	}

	/// <summary>
	/// A message is a sent via HTTP GET, POST, (PUT, DELETE, HEAD, OPTIONS, PATCH)
	/// </summary>
	public class HTTPRequestCommMessage : HTTPCommMessage
	{
		public override bool IsRequest { get { return true; } }

		public enum HTTPRequestMethod
		{
			GET,
			POST,
			PUT,
			DELETE,
			HEAD,
			OPTIONS,
			PATCH,
			UNSUPPORTED
		}
		/// <summary>
		/// Fixed by the constructor; only the URL can change later, through SetUrl.
		/// </summary>
		public HTTPRequestMethod Method { get; private set; }

		/// <summary>
		/// Needs to consist of the URL and the query string 
		/// </summary>
		public Uri Url { get; private set; }


		public HTTPRequestCommMessage(HTTPRequestMethod method, string url, string queryStr)
		{
			this.Method = method;
			SetUrl(url, queryStr);
		}

		public void SetUrl(string url, string queryStr)
		{
			string allUrl = "";
			if (url == null || (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
				!url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
				allUrl = "http://"; //assume HTTP scheme if the urls does not specify
			allUrl += url;
			if (!string.IsNullOrEmpty(queryStr))
			{
				// Adds '?' only when the query string lacks it, so "?id=3" is not doubled.
				if (queryStr[0] != '?')
					allUrl += "?";
				allUrl += queryStr;
			}
			Uri serviceUri = null;
			// When the combined string is not a valid absolute URI, Url becomes null instead of
			// throwing.
			Uri.TryCreate(allUrl, UriKind.Absolute, out serviceUri);
			Url = serviceUri;
		}

		/// <summary>
		/// Case-sensitive: "get" or any other unlisted text gives UNSUPPORTED.
		/// </summary>
		public static HTTPRequestMethod StringToHTTPRequestMethod (string methodStr)
		{
			switch(methodStr)
			{
				case "GET": return HTTPRequestMethod.GET;
				case "PUT": return HTTPRequestMethod.PUT;
				case "POST": return HTTPRequestMethod.POST;
				case "DELETE": return HTTPRequestMethod.DELETE;
				case "HEAD": return HTTPRequestMethod.HEAD;
				case "OPTIONS": return HTTPRequestMethod.OPTIONS;
				case "PATCH": return HTTPRequestMethod.PATCH;
			}
			return HTTPRequestMethod.UNSUPPORTED;
		}
	}
}
