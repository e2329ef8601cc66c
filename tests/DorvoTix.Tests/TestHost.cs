using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Xunit;

// The app, the phone stand-in and the server address are one per process, as on the phone.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorvoTix.Tests
{
    /// <summary>
    /// Points the app at one address on this machine (JALVANO_API_HOST) before any of its code runs.
    /// </summary>
    public static class TestHost
    {
        public static readonly int Port = FreePort();
        public static readonly string Address = "http://127.0.0.1:" + Port;

        static TestHost()
        {
            Environment.SetEnvironmentVariable("JALVANO_API_HOST", Address);
        }

        [ModuleInitializer]
        internal static void BeforeAnyTest() => RuntimeHelpers.RunClassConstructor(typeof(TestHost).TypeHandle);

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
