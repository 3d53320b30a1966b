using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Services;

namespace Veldedor.Tests
{
    /// <summary>Starts the stand-in services of stubs/Services on a free port of 127.0.0.1.</summary>
    public static class TestServices
    {
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static ServiceHost Start(string dataFolder = null)
        {
            return new ServiceHost(FreePort(), dataFolder ?? Path.GetTempPath());
        }
    }
}
