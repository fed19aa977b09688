/*
 * Fetches the current user's Graph API profile for an access token. It maps the JSON onto the
 * nested FacebookUserProfile, Picture and Data classes with DataContractJsonSerializer. The
 * property names are lower case with underscores so they match the JSON field names. Any failure
 * yields null rather than an exception.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;

namespace CrossPlatform.Helpers
{
    public class FacebookClient
    {
        public class FacebookUserProfile
        {
            public string name { get; set; }
            public string email { get; set; }
            public Picture picture { get; set; }
            public string locale { get; set; }
            public string link { get; set; }
            public string first_name { get; set; }
            public string last_name { get; set; }
            public string gender { get; set; }
            public bool is_verified { get; set; }
            public string id { get; set; }
        }
        public class Picture
        {
            public Data data { get; set; }
        }
        public class Data
        {
            public bool is_silhouette { get; set; }
            public string url { get; set; }
        }

        /// <summary>
        /// Cover data
        /// </summary>
        public class Cover
        {
            /// <summary>
            /// ID data row
            /// </summary>
            public string id { get; set; }

            /// <summary>
            /// Offset_y data row
            /// </summary>
            public int offset_y { get; set; }

            /// <summary>
            /// Source data row
            /// </summary>
            public string source { get; set; }
        }

        /// <summary>
        /// Host of the Graph API; a host program may point it elsewhere.
        /// </summary>
        public static string GraphBaseAddress = "https://graph.facebook.com";

        /// <summary>
        /// Returns null whether the request, the network or deserialization fails, so callers
        /// cannot tell those cases apart.
        /// </summary>
        public static async Task<FacebookUserProfile> GetFacebookProfileAsync(string accessToken)
        {

            FacebookUserProfile facebookProfile = null;
            // The access token travels in the query string. Requested fields with no matching
            // property, such as cover or birthday, are ignored when the response is read.
            var requestUrl =
                GraphBaseAddress + "/v2.7/me/?fields=name,id,email,picture,location,locale,cover,age_range,birthday,devices,first_name,last_name,gender,hometown,is_verified,languages&access_token=" +
                accessToken;

            var httpClient = new HttpClient();
            try
            {
                // GetStringAsync throws for a non-success status code, and that exception lands in
                // the empty catch below.
                var userJson = await httpClient.GetStringAsync(requestUrl);

                var serializer = new DataContractJsonSerializer(typeof(FacebookUserProfile));

                var stream = new MemoryStream(Encoding.UTF8.GetBytes(userJson));
                // The as cast yields null if ReadObject returns anything other than a
                // FacebookUserProfile.
                facebookProfile = serializer.ReadObject(stream) as FacebookUserProfile;
            }
            catch (Exception)
            {
            }

            // Still null here if anything above threw.
            return facebookProfile;
        }
    }
}
