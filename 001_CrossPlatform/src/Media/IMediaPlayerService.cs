/*
 * Contract for playing a media file given its filename.
 */
using CrossPlatform.Network;
using System.Threading.Tasks;

namespace CrossPlatform.Media
{
    public interface IMediaPlayerService
    {
        Task PlayMediaAsync(string filename);
    }
}
