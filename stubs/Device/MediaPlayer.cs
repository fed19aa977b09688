/*
 * Device stand-in for the phone/platform project: its media player service. A text screen has no
 * speaker, so it says which sound it plays.
 */
using System;
using System.Threading.Tasks;
using CrossPlatform.Media;

namespace Device
{
    public class MediaPlayer : IMediaPlayerService
    {
        public Task PlayMediaAsync(string filename)
        {
            Console.WriteLine("[geluid] " + filename);
            return Task.CompletedTask;
        }
    }
}
