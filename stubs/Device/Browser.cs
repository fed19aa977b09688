/*
 * Device stand-in for the phone/platform project: the web view's browser. It loads a WebView's
 * address over HTTP, follows redirects itself so that the page sees Navigating/Navigated for each
 * address, and keeps the text of the page it loaded. It reaches only this machine (127.0.0.1).
 */
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Device
{
    public class Browser
    {
        private class Loaded
        {
            public WebViewSource Source;
            public string Address;
            public string Text = "";
        }

        private readonly HttpClient _http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        private readonly ConditionalWeakTable<WebView, Loaded> _loaded = new ConditionalWeakTable<WebView, Loaded>();

        public bool MustLoad(WebView web)
        {
            return web.Source != null && (!_loaded.TryGetValue(web, out var loaded) || loaded.Source != web.Source);
        }

        public string Address(WebView web)
        {
            return _loaded.TryGetValue(web, out var loaded) ? loaded.Address : "";
        }

        public string Text(WebView web)
        {
            return _loaded.TryGetValue(web, out var loaded) ? loaded.Text : "";
        }

        /// <summary>
        /// Loads the WebView's source; runs on the UI thread, as the platform's web view raises its events there.
        /// </summary>
        public async Task LoadAsync(WebView web)
        {
            var loaded = new Loaded { Source = web.Source };
            _loaded.AddOrUpdate(web, loaded);
            // An HtmlWebViewSource raises neither Navigating nor Navigated here, whereas the
            // platform web views raise Navigated once the HTML string has loaded.
            if (web.Source is HtmlWebViewSource html)
            {
                loaded.Text = ToText(html.Html);
                return;
            }
            var address = new Uri(((UrlWebViewSource)web.Source).Url);
            for (int hops = 0; hops < 10; hops++)
            {
                loaded.Address = address.ToString();
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = loaded.Address }, loaded.Address);
                web.SendNavigating(navigating);
                if (navigating.Cancel)
                    return;
                if (address.Scheme != "http" && address.Scheme != "https" || !IPAddress.TryParse(address.Host, out var ip) || !IPAddress.IsLoopback(ip))
                {
                    loaded.Text = "(geen verbinding met " + address.GetLeftPart(UriPartial.Path) + ")";
                    Navigated(web, loaded, WebNavigationResult.Failure);
                    return;
                }
                HttpResponseMessage response;
                try
                {
                    response = await _http.GetAsync(address);
                }
                catch (HttpRequestException ex)
                {
                    loaded.Text = "(fout: " + ex.Message + ")";
                    Navigated(web, loaded, WebNavigationResult.Failure);
                    return;
                }
                var location = response.Headers.Location;
                if (location == null)
                {
                    loaded.Text = ToText(await response.Content.ReadAsStringAsync());
                    Navigated(web, loaded, response.IsSuccessStatusCode ? WebNavigationResult.Success : WebNavigationResult.Failure);
                    return;
                }
                Navigated(web, loaded, WebNavigationResult.Success);
                var next = new Uri(address, location);
                if (location.OriginalString.StartsWith("#"))
                {
                    // only the fragment changes: the page stays, the address gets the fragment
                    loaded.Address = next.ToString();
                    web.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = loaded.Address }, loaded.Address));
                    return;
                }
                address = next;
            }
        }

        private static void Navigated(WebView web, Loaded loaded, WebNavigationResult result)
        {
            web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = loaded.Address }, loaded.Address, result));
        }

        private static string ToText(string html)
        {
            html = Regex.Replace(html, @"<(script|style|head)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<(br|/p|/h\d|/li|/div|/tr|/title)[^>]*>", "\n", RegexOptions.IgnoreCase);
            html = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""));
            return Regex.Replace(Regex.Replace(html, @"[ \t\r]+", " "), @"\s*\n\s*", "\n").Trim();
        }
    }
}
