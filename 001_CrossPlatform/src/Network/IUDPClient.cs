/*
 * Contract for a UDP client in Begin/End style. EndReceive returns the data and fills the sender
 * through a ref endpoint. BeginSend either uses a remote host given earlier or names the remote
 * host in the call, and EndSend finishes the send.
 */
using System;

namespace CrossPlatform.Network
{
    public interface IUDPClient
    {
        int ErrorCode { get; }
        void BeginReceive(AsyncCallback requestCallback, object state);
        byte[] EndReceive(IAsyncResult asyncResult, ref NetworkHostEndPoint remoteEP);

        void BeginSend(byte[] data, int size, AsyncCallback requestCallback, object state);
        void BeginSend(string remoteHostName, int remotePort, byte[] data, int size, AsyncCallback requestCallback, object state);
        int EndSend(IAsyncResult asyncResult);

        void Close();
        bool IsClosed();
    }
}
