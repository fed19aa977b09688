/*
 * Static facade that forwards playback requests to the platform IMediaPlayerService, looked up
 * once through the DependencyService.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CrossPlatform.Media
{
    public class MediaPlayerService
    {
        private static IMediaPlayerService mediaPlayerInstance =
            DependencyService.Get<IMediaPlayerService>();

        public static async Task PlayMediaAsync(string filename)
        {
            await mediaPlayerInstance.PlayMediaAsync(filename);
        }

    }
}
