/*
 * Device stand-in for the phone/platform project: the platform services Xamarin.Forms asks for
 * (what Forms.Init sets up on a phone): the UI thread, timers, font sizes, the screen, resources,
 * the app's storage.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    public class PlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !UiThread.Instance.IsCurrent;

        /// <summary>
        /// Always Light here, whereas a phone reports the theme the user's system is set to.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Xamarin.Forms.Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            UiThread.Instance.Post(action);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            UiThread.Instance.PostDelayed(interval, () =>
            {
                if (callback())
                    StartTimer(interval, callback);
            });
        }

        public Ticker CreateTicker()
        {
            return new NoAnimationTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here, whereas the Android platform service maps its named
        /// platform colors to real colors.
        /// </summary>
        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return Http.GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new AppStorage();
        }

        /// <summary>
        /// Only writes the address, where Device.OpenUri on a phone hands it to the system to open.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine("[browser] " + uri);
        }

        public void QuitApplication()
        {
            Console.WriteLine("[app] afgesloten");
            Environment.Exit(0);
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // no renderer measures here: every native view takes one text line
            return new SizeRequest(new Size(Math.Min(widthConstraint, ScreenInfo.Width), 20));
        }
    }

    /// <summary>
    /// A text screen shows no animation: Forms then ends each animation at once.
    /// </summary>
    public class NoAnimationTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    /// <summary>
    /// A portrait phone of 360x640 at 3 pixels a unit.
    /// </summary>
    public class ScreenInfo : DeviceInfo
    {
        public const double Width = 360, Height = 640, Scale = 3;

        public ScreenInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(Width * Scale, Height * Scale);

        public override Size ScaledScreenSize => new Size(Width, Height);

        public override double ScalingFactor => Scale;
    }

    /// <summary>
    /// The app's own storage (Forms keeps its image cache there): the device's data folder.
    /// </summary>
    public class AppStorage : IIsolatedStorageFile
    {
        private static string Full(string path) => Path.Combine(CrossSettings.Folder, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            // An empty dictionary, so styles looked up by the Device.Styles keys stay unset here,
            // whereas the platforms fill them with their own text styles.
            return new ResourceDictionary();
        }
    }
}
