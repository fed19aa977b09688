/*
 * Factory contract that builds an IHTTPClient. It takes the request URL, user credentials, client
 * behaviors and two extra key/value headers.
 */
using System.Net.Http;
using CrossPlatform.Network;
using System.Collections.Generic;

namespace CrossPlatform.Network
{
    public interface IHTTPCommFactory
    {
        IHTTPClient MakeHTTPClient(string requestUrl, string userName, string userPassword, IHTTPClientBehaviors behaviors, KeyValuePair<string, string> header1, KeyValuePair<string, string> header2);
    }
}
