/*
 * Contract for a TCP client in Begin/End style. Each BeginConnect, BeginWrite or BeginRead is
 * finished by the matching End call, which gets the IAsyncResult. EndConnect reports failure
 * through errorMsg, and EndRead returns an int. Connected, ErrorCode and IsClosed report the
 * connection's state.
 */
using System;

namespace CrossPlatform.Network
{
    public interface ITCPClient
    {
        NetworkHostEndPoint RemoteEndPoint { get; }
        bool Connected { get; }
        int ErrorCode { get; }
        void BeginConnect(string address, int port, AsyncCallback requestCallback, object state);

        void EndConnect(IAsyncResult ar, out string errorMsg);

        void BeginWrite(byte[] buffer, int offset, int size, AsyncCallback callback, object state);

        void EndWrite(IAsyncResult ar);

        void BeginRead(byte[] buffer, int offset, int size, AsyncCallback callback, object state);

        int EndRead(IAsyncResult ar);

        void Close();

        bool IsClosed();
    }
}
