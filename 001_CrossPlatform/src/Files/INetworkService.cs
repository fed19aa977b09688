/*
 * Contract for listing the device's IP interfaces.
 */
using CrossPlatform.Network;
using CrossPlatform.ViewModel;

namespace CrossPlatform.Files
{
    public interface INetworkService
    {
        IPInterface[] GetIPInterfaces();
    }
}
