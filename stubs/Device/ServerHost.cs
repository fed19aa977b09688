/*
 * Device stand-in for the phone/platform project: starts the server stand-in (stubs/Server) in this
 * process on a free loopback port, when no --server is given.
 */
using System.Linq;

namespace Device
{
    public static class ServerHost
    {
        public static string Start()
        {
            var server = Server.Program.Start("http://127.0.0.1:0");
            return server.Urls.First();
        }
    }
}
