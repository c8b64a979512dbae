/*
 * Exercises the networking library end to end over loopback. Each test builds a LoopbackHost with
 * CalcService and checks calls, async callbacks, typed round trips, remote errors, server pushes,
 * connection tracking and closing. Server events and callbacks arrive on other threads, so tests
 * record them into locals and wait on a ManualResetEventSlim for up to 10 seconds before
 * asserting. Push handlers and registered types live in the static NetUtils, so the push test uses
 * a unique tag and removes its handler in finally.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using FenlaTra.Net;
using Xunit;

namespace Tests.Net
{
    public class NetJobsTests
    {
        [Fact]
        public void ClientCallsServerWithTemporaryKey()
        {
            using (var host = new LoopbackHost(new CalcService()).Connect())
            {
                Assert.True(host.Server.IsStarted);
                Assert.True(host.Client.IsConnected);
                // A second service with the name "calc" is refused by the running server.
                Assert.Throws<Exception>(() => host.Server.AddService(new CalcService()));
                Assert.Equal(3, host.Client.Invoke("calc", "Add", 1, 2));
                // Only "x" and 7 go over the wire. The server fills the connection parameter, and
                // "POS-1" is the DeviceId that LoopbackHost put in ClientInfo.
                Assert.Equal("x:7:POS-1", host.Client.Invoke("calc", "echo", "x", 7));
            }
        }

        [Fact]
        public void ClientCallsServerWithFixedKeyPair()
        {
            string privateKey, publicKey;
            // Creates a fresh RSA pair: the private key goes to the server and the public key to
            // the client.
            NetUtils.RSACreate(out privateKey, out publicKey);
            using (var host = new LoopbackHost(new CalcService(), privateKey, publicKey).Connect())
            {
                Assert.Equal(5, host.Client.Invoke("calc", "Add", 2, 3));
            }
        }

        [Fact]
        public void FixedKeyServerRefusesClientWithoutPublicKey()
        {
            string privateKey, publicKey;
            NetUtils.RSACreate(out privateKey, out publicKey);
            // Connect is left out here, so the test can call it itself and catch the failure.
            using (var host = new LoopbackHost(new CalcService(), privateKey, null))
            {
                var error = Assert.ThrowsAny<Exception>(() => host.Client.Connect(5000));
                Assert.Contains("公钥内容为空", error.Message);
                Assert.False(host.Client.IsConnected);
            }
        }

        [Fact]
        public void InvokeAsyncReportsResultToCallback()
        {
            using (var host = new LoopbackHost(new CalcService()).Connect())
            using (var done = new ManualResetEventSlim())
            {
                object result = null, state = null;
                bool success = false;
                // The final argument, "mine", comes back unchanged as the callback's last
                // parameter.
                host.Client.InvokeAsync("calc", "Add", new object[] { 40, 2 }, (conn, ok, value, st) =>
                {
                    success = ok; result = value; state = st;
                    done.Set();
                }, "mine");

                // The callback runs on another thread, so the captured values are read only after
                // done is set.
                Assert.True(done.Wait(10000));
                Assert.True(success);
                Assert.Equal(42, result);
                Assert.Equal("mine", state);
            }
        }

        [Fact]
        public void BuiltInKindsAndRegisteredContractComeBackTyped()
        {
            // Ticket has to be registered before it can travel as a plain object argument.
            NetUtils.RegisterTypes(typeof(Ticket));
            var when = new DateTime(2024, 5, 6, 7, 8, 9);
            // Holds one value of each built-in kind, including null. Assert.Equal on boxed objects
            // also checks the type, so (short)-3 must not come back as an int.
            var values = new object[] { true, (byte)200, (short)-3, 123456, 1L << 40, 1.5f, 2.25, 12.34m, when, "文本", null };
            using (var host = new LoopbackHost(new CalcService()).Connect())
            {
                foreach (var value in values)
                {
                    Assert.Equal(value, host.Client.Invoke("calc", "Back", value));
                }
                // The byte array is compared element by element by the array overload of
                // Assert.Equal.
                Assert.Equal(new byte[] { 1, 2, 3 }, host.Client.Invoke("calc", "Back", new byte[] { 1, 2, 3 }));

                var ticket = (Ticket)host.Client.Invoke("calc", "Twice", new Ticket { No = "A1", Count = 4 });
                Assert.Equal("A1A1", ticket.No);
                Assert.Equal(8, ticket.Count);
            }
        }

        [Fact]
        public void ServerExceptionReachesClientWithCodeAndData()
        {
            using (var host = new LoopbackHost(new CalcService()).Connect())
            {
                // The client throws RemoteErrorException, not CodedException; it rebuilds the
                // error from what the server sent.
                var error = Assert.Throws<RemoteErrorException>(() => host.Client.Invoke("calc", "Fail", "boom"));
                Assert.Equal("boom", error.Message);
                Assert.Equal(42, error.ErrorCode);
                Assert.Equal("extra", error.ErrorData);
                // OtherInfo carries the server's stack under the [Remote Trace] marker, and
                // GetErrorTrace includes the server frame.
                Assert.Contains("[Remote Trace]", error.OtherInfo);
                Assert.Contains("CalcService.Fail", NetUtils.GetErrorTrace(error, null));
            }
        }

        [Theory]
        [InlineData("calc", "Nope", "方法“Nope”不存在！")]
        [InlineData("nope", "Add", "找不到服务：nope")]
        public void UnknownMethodOrServiceIsReportedAsError(string service, string method, string message)
        {
            using (var host = new LoopbackHost(new CalcService()).Connect())
            {
                // The lookup fails before the arguments 1 and 2 are used. Errors raised by the
                // framework itself carry code 0.
                var error = Assert.Throws<RemoteErrorException>(() => host.Client.Invoke(service, method, 1, 2));
                Assert.Equal(message, error.Message);
                Assert.Equal(0, error.ErrorCode);
                // The connection stays usable after an error.
                Assert.Equal(3, host.Client.Invoke("calc", "Add", 1, 2));
            }
        }

        [Fact]
        public void ServerPushReachesRegisteredHandler()
        {
            // The GUID keeps this tag apart from any other handler registered in the same process.
            string tag = "tests-net-push-" + Guid.NewGuid().ToString("N");
            using (var host = new LoopbackHost(new CalcService()).Connect())
            using (var done = new ManualResetEventSlim())
            {
                NetConnection from = null;
                object received = null;
                NetUtils.AddMessageProcedure(tag, (conn, t, message) => { from = conn; received = message; done.Set(); });
                try
                {
                    // While handling Push, the server sends the message back on the calling
                    // connection. The handler therefore sees the client's own connection object.
                    host.Client.Invoke("calc", "Push", tag, "hello");
                    Assert.True(done.Wait(10000));
                    Assert.Same(host.Client, from);
                    Assert.Equal("hello", received);
                }
                finally
                {
                    NetUtils.RemoveMessageProcedure(tag);
                }
                // Once removed, the tag resolves to null.
                Assert.Null(NetUtils.GetMessageProcedure(tag));
            }
        }

        /// <summary>
        /// Records disposal, so the property test can see when a replaced value is disposed.
        /// </summary>
        private sealed class Resource : IDisposable
        {
            public bool Disposed;
            public void Dispose() { Disposed = true; }
        }

        [Fact]
        public void ServerTracksConnectionsAndTheirProperties()
        {
            // This host is not connected yet: the handler has to be attached before Connect so the
            // Connected event is not missed.
            using (var host = new LoopbackHost(new CalcService(), deviceId: "POS-9"))
            using (var connected = new ManualResetEventSlim())
            {
                NetServerConnection seen = null;
                // Starts at a value other than None, so the later assert proves the event
                // overwrote it.
                ConnectionClosedReason reasonAtConnect = ConnectionClosedReason.ServerStopped;
                host.Server.ConnectionChanged += (operate, conn) =>
                {
                    if (operate == ConnectionOperate.Connected) { seen = conn; reasonAtConnect = conn.ClosedReason; connected.Set(); }
                };
                host.Connect();
                // Id returns the server-side ConnId of the calling connection.
                long id = (long)host.Client.Invoke("calc", "Id");

                Assert.True(connected.Wait(10000));
                Assert.Equal(id, seen.ConnId);
                Assert.Equal(ConnectionClosedReason.None, reasonAtConnect);
                Assert.Same(seen, host.Server.QueryConnectionById(id));
                // The filter gets the state argument, "POS-9", as its second parameter. The next
                // query, with "POS-1", matches nothing.
                Assert.Same(seen, Assert.Single(host.Server.QueryConnections((c, s) => c.ClientInfo.DeviceId == (string)s, "POS-9")));
                Assert.Empty(host.Server.QueryConnections((c, s) => c.ClientInfo.DeviceId == (string)s, "POS-1"));

                var first = new Resource();
                var second = new Resource();
                // Property names ignore case. Replacing or clearing a value disposes the previous
                // one when it is IDisposable.
                seen.SetPropertyValue("Cashier", first);
                Assert.Same(first, seen.GetPropertyValue("CASHIER"));
                seen.SetPropertyValue("cashier", second);
                Assert.True(first.Disposed);
                seen.SetPropertyValue("Cashier", null);
                Assert.True(second.Disposed);
                Assert.Null(seen.GetPropertyValue("Cashier"));
            }
        }

        [Fact]
        public void ClientCloseIsSeenByServerAsClientClosed()
        {
            using (var host = new LoopbackHost(new CalcService()).Connect())
            using (var closed = new ManualResetEventSlim())
            {
                NetServerConnection gone = null;
                host.Server.ConnectionChanged += (operate, conn) =>
                {
                    if (operate == ConnectionOperate.Closed) { gone = conn; closed.Set(); }
                };
                // The call returns the server-side id, which is compared later with the closed
                // connection.
                long id = (long)host.Client.Invoke("calc", "Id");

                host.Client.Close();

                Assert.True(closed.Wait(10000));
                Assert.Equal(id, gone.ConnId);
                Assert.Equal(ConnectionClosedReason.ClientClosed, gone.ClosedReason);
                // A closed connection can no longer be looked up by id.
                Assert.Null(host.Server.QueryConnectionById(id));
            }
        }

        [Fact]
        public void ClientCloseStopsHeartbeatTimer()
        {
            // Reads the private heartbeat timer by reflection, so renaming that field breaks this
            // test.
            var timerField = typeof(NetClientConnection).GetField("checkIntervalTimer", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var host = new LoopbackHost(new CalcService()).Connect())
            {
                Assert.NotNull(timerField.GetValue(host.Client));
                host.Client.Close();
                Assert.Null(timerField.GetValue(host.Client));
            }
        }

        [Fact]
        public void ServerStopClosesEveryConnection()
        {
            using (var host = new LoopbackHost(new CalcService()).Connect())
            using (var closed = new ManualResetEventSlim())
            {
                NetServerConnection gone = null;
                host.Server.ConnectionChanged += (operate, conn) =>
                {
                    if (operate == ConnectionOperate.Closed) { gone = conn; closed.Set(); }
                };
                // A round trip makes sure the server has registered the connection before Stop.
                host.Client.Invoke("calc", "Id");

                host.Server.Stop();

                Assert.False(host.Server.IsStarted);
                Assert.True(closed.Wait(10000));
                Assert.Equal(ConnectionClosedReason.ServerStopped, gone.ClosedReason);
                // A null filter selects every connection, and none are left.
                Assert.Empty(host.Server.QueryConnections(null, null));
            }
        }
    }
}
