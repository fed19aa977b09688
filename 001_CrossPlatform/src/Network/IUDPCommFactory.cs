/*
 * Factory contract for UDP clients. Every argument is optional and defaults to null or 0.
 */
namespace CrossPlatform.Network
{
    public interface IUDPCommFactory
    {
        IUDPClient Make(string localHostName = null, int localPort = 0, string remoteHostName = null, int remotePort = 0, uint receiveBufferSize = 0);
    }
}
