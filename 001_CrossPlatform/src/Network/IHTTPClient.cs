/*
 * Contract for an HTTP client that uses callbacks. DoPOST and DoMessage send a request and take a
 * callback and state. BeginRead waits for the response, and EndRead then returns an error code, an
 * error message and the response message through out parameters.
 */
using System;

namespace CrossPlatform.Network
{
    public interface IHTTPClient
    {
        bool Connected { get; }
        int ErrorCode { get; }

        void DoPOST(Uri uri, byte[] content, string contentType, AsyncCallback callback, object state);

        void DoMessage(HTTPRequestCommMessage message, AsyncCallback callback, object state);

        void BeginRead(AsyncCallback callback, object state);

        void EndRead(out int error, out string errorMsg, out HTTPResponseCommMessage respMessage);

        void Close();

        bool IsClosed();
    }
}
