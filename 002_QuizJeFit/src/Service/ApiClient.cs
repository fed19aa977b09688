/*
 * Sends HTTP requests to the server at ApiUrl through one shared HttpClient held by a lazily
 * created singleton. GetStringAsync issues GET requests with URL-encoded query values and returns
 * the body or null, while PostAsync and PostMediaFilesAsync send form-encoded or multipart bodies
 * and report the outcome in a PostResult. Each call first gets a token from GetClientTokenAsync
 * and appends it as the token query parameter. On failure every method cancels all pending
 * requests on the shared client, which also stops any other request in flight on it at that
 * moment.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace QuizJeFit.Service
{
    public class ApiClient
    {
        /// <summary>
        /// Volatile so that a thread reading a non-null instance outside the lock also sees it
        /// fully constructed.
        /// </summary>
        private static volatile ApiClient sInstance;
        private static object syncRoot = new Object();
        private static bool sUseToken = false;
        /// <summary>
        /// Returned by GetClientTokenAsync, so this is the value sent as the token query parameter.
        /// </summary>
        private static string sApiVersion = "1";

        private HttpClient _client;

        public static string ApiUrl = "https://www.app-server.example";

        public static ApiClient Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the first test from each
                // creating a client.
                if (sInstance == null)
                {
                    lock (syncRoot)
                    {
                        if (sInstance == null)
                        {
                            // Requests on this client time out after 20 seconds, which reaches the
                            // callers below as an exception.
                            sInstance = new ApiClient { _client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) } };
                        }
                    }
                }

                return sInstance;
            }
        }

        /// <summary>
        /// Returns the response body, or null when any exception occurs, including a non-success
        /// status code, which HttpClient.GetStringAsync reports by throwing.
        /// </summary>
        public async Task<String> GetStringAsync(String pathStr, params KeyValuePair<String, String>[] parms)
        {
            try
            {
                string token = await GetClientTokenAsync();
                if (token != null)
                {
                    StringBuilder strWithParms = new StringBuilder();
                    var parmsDescr = "";
                    if (parms != null)
                    {
                        foreach (var parm in parms)
                        {
                            // Each pair becomes &key=value after the token, and only the value is
                            // URL-encoded; for example ("q", "a b") adds &q=a+b.
                            strWithParms.Append('&');
                            strWithParms.Append(parm.Key);
                            strWithParms.Append('=');
                            var encodedValue = WebUtility.UrlEncode(parm.Value);
                            strWithParms.Append(encodedValue);
                        }
                        parmsDescr = strWithParms.ToString();
                    }
                    var url = new Uri(String.Format("{0}/{1}?token={2}{3}", ApiUrl, pathStr, token, parmsDescr));
                    return await _client.GetStringAsync(url);
                }
            }
            catch (Exception ex)
            {
            }

            // Reached on an exception or a null token, and it cancels every pending request on the
            // shared client, not just this one.
            _client.CancelPendingRequests();
            return null;
        }

        public async Task<PostResult> PostAsync(String pathStr, params KeyValuePair<String, String>[] parms)
        {
            PostResult result = new PostResult();

            try
            {
                string token = await GetClientTokenAsync();
                if (token != null)
                {
                    // FormUrlEncodedContent joins the pairs as key=value with &; a null parms
                    // array makes ToList throw, and that message ends up in ErrorStr.
                    HttpContent content = new FormUrlEncodedContent(parms.ToList());
                    content.Headers.ContentType.CharSet = "utf-8";

                    string urlStr = String.Format("{0}/{1}?token={2}", ApiUrl, pathStr, token);
                    HttpResponseMessage response = await _client.PostAsync(new Uri(urlStr), content);
                    // The body is read before the status check so a successful reply can be handed
                    // back as JSON text; on failure it is dropped and a fixed Dutch message is
                    // used instead.
                    var jsonStr = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        result.IsOK = true;
                        result.JsonResult = jsonStr;
                        return result;
                    }
                    else
                    {
                        result.ErrorStr = "De berichten kunnen niet opgehaald worden omwille van een server fout.";
                    }
                }
            }
            catch (Exception ex)
            {
                result.ErrorStr = ex.Message;
            }

            // Reached on a non-success status, an exception or a null token; in the last case IsOK
            // stays false and ErrorStr stays null.
            _client.CancelPendingRequests();
            return result;
        }

        public async Task<PostResult> PostMediaFilesAsync(String pathStr, KeyValuePair<String, String>[] parms, IList<MediaFile> mediaFiles)
        {
            PostResult result = new PostResult();

            try
            {
                string token = await GetClientTokenAsync();
                if (token != null)
                {
                    var content = new MultipartFormDataContent();
                    foreach (var parm in parms)
                    {
                        var stringContent = new StringContent(parm.Value);
                        content.Add(stringContent, parm.Key);
                    }

                    int imgCnt = 0;
                    foreach (var mediaFile in mediaFiles)
                    {
                        var imageContent = new StreamContent(mediaFile.GetStream());
                        // Files are sent as parts named images[0], images[1] and so on in list
                        // order, each with its device path as the file name.
                        content.Add(imageContent, String.Format("images[{0}]", imgCnt), mediaFile.Path);
                        imgCnt++;
                    }

                    string urlStr = String.Format("{0}/{1}?token={2}", ApiUrl, pathStr, token);
                    HttpResponseMessage response = await _client.PostAsync(new Uri(urlStr), content);
                    var jsonStr = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        result.IsOK = true;
                        result.JsonResult = jsonStr;
                        return result;
                    }
                    else
                    {
                        result.ErrorStr = "De media bestanden kunnen niet geupload worden omwille van een server fout.";
                    }
                }
            }
            catch (Exception ex)
            {
                result.ErrorStr = ex.Message;
            }

            _client.CancelPendingRequests();
            return result;
        }

        /// <summary>
        /// Ignores urlEncode and returns sApiVersion without any request, so the task is already
        /// complete when awaited.
        /// </summary>
        private async Task<String> GetClientTokenAsync(bool urlEncode = true)
        {
            return sApiVersion;
        }
    }
}
