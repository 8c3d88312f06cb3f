/*
 * Helpers to find a free loopback port, start a site server on one, and build its base URL.
 */
using System.Net;
using System.Net.Sockets;
using Site;

namespace Dalnovo.Tests
{
    /// <summary>
    /// Starts the site stand-in on a free loopback port.
    /// </summary>
    static class TestSite
    {
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding port 0 lets the system pick a free port. The listener is then stopped so the
            // caller can bind that port itself.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static SiteServer Start()
        {
            var server = new SiteServer(FreePort());
            server.Start();
            return server;
        }

        public static string Url(SiteServer server)
        {
            return "http://127.0.0.1:" + server.Port;
        }
    }
}
