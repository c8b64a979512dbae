/*
 * Runs an RPC round trip on loopback. It picks a free port, starts a NetServer hosting one service
 * named "calc", and connects a NetClientConnection identifying itself as POS-1. It then invokes
 * each exposed method, including one that fails on the server. Finally it closes the client and
 * waits for the server to report the closed connection before stopping it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FenlaTra.Net;

namespace Examples
{
    /// <summary>003: a NetServer on a free loopback port hosts one NetService; a NetClientConnection calls it and closes.</summary>
    public static class NetExample
    {
        private class CalcService : NetService
        {
            public CalcService() : base("calc") { }

            /// <summary>
            /// Exposed under its own name "Add"; Hello is exposed as "hello" through the attribute
            /// argument.
            /// </summary>
            [NetMethod]
            public int Add(int a, int b) { return a + b; }

            [NetMethod("hello")]
            public string Hello(NetServerConnection conn, string name)
            {
                return "hello " + name + " from " + conn.ClientInfo.DeviceId;
            }

            [NetMethod]
            public decimal Divide(decimal a, decimal b) { return a / b; }
        }

        public static void Run()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped at once so NetServer
            // can bind that number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var closed = new ManualResetEvent(false);
            var server = new NetServer(port, null);
            server.AddService(new CalcService());
            server.ConnectionChanged += (operate, conn) =>
            {
                if (operate == ConnectionOperate.Closed)
                {
                    Console.WriteLine("server: {0} closed ({1})", conn.ClientInfo.DeviceId, conn.ClosedReason);
                    closed.Set();
                }
            };
            server.Start();

            var client = new NetClientConnection("127.0.0.1", port, null);
            client.ClientInfo = new NetClientInfo { DeviceId = "POS-1" };
            try
            {
                client.Connect(5000);
                Console.WriteLine("client: connected = {0}", client.IsConnected);
                Console.WriteLine("calc.Add(1, 2) = {0}", client.Invoke("calc", "Add", 1, 2));
                foreach (NetServerConnection conn in server.QueryConnections(null, null))
                {
                    Console.WriteLine("server: {0} connected", conn.ClientInfo.DeviceId);
                }
                Console.WriteLine("calc.hello(\"cashier\") = {0}", client.Invoke("calc", "hello", "cashier"));
                // 10m / 4m returns 2.5.
                Console.WriteLine("calc.Divide(10, 4) = {0}", client.Invoke("calc", "Divide", 10m, 4m));
                try
                {
                    // Decimal division by zero throws inside the service, and the client receives
                    // that failure as RemoteErrorException.
                    client.Invoke("calc", "Divide", 1m, 0m);
                }
                catch (RemoteErrorException e)
                {
                    Console.WriteLine("calc.Divide(1, 0) failed remotely: {0}", e.Message);
                }
            }
            finally
            {
                client.Close();
                // Waits up to 5 seconds for the Closed event so its line prints before Stop; if
                // the event doesn't arrive in time, Stop runs anyway.
                closed.WaitOne(5000);
                server.Stop();
            }
        }
    }
}
