/*
 * Drives a Facebook sign-in in FacebookLoginPage (the OAuth dialog with response_type=token).
 * The page shows LoginUrl and reports every address it is about to load to OnNavigating. When the
 * dialog redirects to the redirect address, the access token is taken from the address fragment
 * (#access_token=...&expires_in=...) and AccessTokenGranted is raised.
 */
using System;
using CrossPlatform.Event;

namespace CrossPlatform.ViewModel
{
    public class FacebookLoginViewModel
    {
        /// <summary>
        /// Host of the sign-in dialog; a host program may point it elsewhere.
        /// </summary>
        public static string DialogBaseAddress = "https://www.facebook.com";

        private readonly string _redirectUrl;

        public event AccessTokenGrantedEventHandler AccessTokenGranted;

        public FacebookLoginViewModel(string appId, string title)
        {
            Title = title;
            _redirectUrl = DialogBaseAddress + "/connect/login_success.html";
            LoginUrl = DialogBaseAddress + "/dialog/oauth?client_id=" + Uri.EscapeDataString(appId) +
                "&redirect_uri=" + Uri.EscapeDataString(_redirectUrl) + "&response_type=token";
        }

        public string Title { get; }

        public string LoginUrl { get; }

        /// <summary>
        /// Returns true when url is the redirect that ends the sign-in, so the page need not load
        /// it.
        /// </summary>
        public bool OnNavigating(string url)
        {
            if (!url.StartsWith(_redirectUrl, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var hash = url.IndexOf('#');
            var fragment = hash < 0 ? string.Empty : url.Substring(hash + 1);
            foreach (var part in fragment.Split('&'))
            {
                if (part.StartsWith("access_token="))
                {
                    AccessTokenGranted?.Invoke(this, new AccessTokenGrantedEventArgs(Uri.UnescapeDataString(part.Substring("access_token=".Length))));
                }
            }
            return true;
        }
    }
}
