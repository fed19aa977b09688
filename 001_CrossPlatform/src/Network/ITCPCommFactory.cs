/*
 * Factory contract for TCP clients and listeners.
 */
namespace CrossPlatform.Network
{
    public interface ITCPCommFactory
    {
        ITCPClient MakeTCPClient(int receiveBufferSize);
        ITCPListener MakeTCPListener(string localHostName, int localPort);
    }
}
