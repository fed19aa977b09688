/*
 * Contract for a TCP listener. It accepts clients in Begin/End style, and EndAcceptTCPClient takes
 * the client's buffer size and a ref endpoint id.
 */
using System;

namespace CrossPlatform.Network
{
    public interface ITCPListener
    {
        void Start();

        void Stop();

        void BeginAcceptTCPClient(AsyncCallback callback, object state);

        ITCPClient EndAcceptTCPClient(IAsyncResult ar, int receiveBufferSize, ref int endpointId);
    }
}
