/*
 * Device stand-in for the phone/platform project: what Forms.Init and the platform project's
 * registrations do on a phone.
 */
using CrossPlatform.Media;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    public static class FormsPlatform
    {
        private static readonly object Lock = new object();
        private static bool _initialized;

        public static void Init()
        {
            lock (Lock)
            {
                if (_initialized)
                    return;
                _initialized = true;
                // Unlike Forms.Init on a phone, this registers no renderers or effects, only
                // services and the idiom.
                Xamarin.Forms.Device.PlatformServices = new PlatformServices();
                Xamarin.Forms.Device.Info = new ScreenInfo();
                Xamarin.Forms.Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                DependencyService.Register<IMediaPlayerService, MediaPlayer>();
            }
        }
    }
}
