/*
 * Gives each test its own server on a loopback port and a client aimed at it. Construction starts
 * the server but does not connect the client, so a test can attach server events or capture a
 * failed Connect first. Dispose tears both down.
 */
using System;
using System.Net;
using System.Net.Sockets;
using FenlaTra.Net;

namespace Tests.Net
{
    /// <summary>A NetServer on a free port and a NetClientConnection to 127.0.0.1; Dispose closes the client and stops the server.</summary>
    internal sealed class LoopbackHost : IDisposable
    {
        public readonly NetServer Server;
        public readonly NetClientConnection Client;

        /// <summary>
        /// privateKey goes to the server and publicKey to the client. Leaving both null is the mode
        /// the tests call the temporary key.
        /// </summary>
        public LoopbackHost(NetService service, string privateKey = null, string publicKey = null, string deviceId = "POS-1")
        {
            int port = FreePort();
            Server = new NetServer(port, privateKey);
            if (service != null)
            {
                Server.AddService(service);
            }
            Server.Start();
            Client = new NetClientConnection("127.0.0.1", port, publicKey);
            Client.ClientInfo = new NetClientInfo { DeviceId = deviceId };
        }

        public LoopbackHost Connect()
        {
            Client.Connect(5000);
            return this;
        }

        /// <summary>
        /// Binding to port 0 makes the OS pick an unused port. The listener is read and stopped at
        /// once, so NetServer can bind that port next.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Close errors are swallowed so the server is still stopped, for example after a test
            // has already closed the client.
            try
            {
                Client.Close();
            }
            catch (Exception)
            {
            }
            Server.Stop();
        }
    }
}
