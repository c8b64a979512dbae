/*
 * Defines the test service registered under the name "calc", a protobuf contract type and an
 * exception that carries an error code and data. Each NetMethod method can be called by name, and
 * Echo is registered as "echo". A NetServerConnection parameter is not sent by the caller; the
 * tests pass only the other arguments and still see the calling connection.
 */
using System;
using System.IO;
using FenlaTra.Net;
using ProtoBuf;

namespace Tests.Net
{
    [ProtoContract(Name = "TestsNetTicket")]
    public class Ticket
    {
        [ProtoMember(1)] public string No { get; set; }
        [ProtoMember(2)] public int Count { get; set; }
    }

    /// <summary>
    /// Implements IRemoteError, so the client sees code 42 and data "extra" on the
    /// RemoteErrorException it gets.
    /// </summary>
    public class CodedException : Exception, IRemoteError
    {
        public CodedException(string message, short code, object data) : base(message)
        {
            ErrorCode = code;
            ErrorData = data;
        }

        public short ErrorCode { get; private set; }
        public object ErrorData { get; private set; }
    }

    /// <summary>The service the job tests call.</summary>
    public class CalcService : NetService
    {
        public CalcService() : base("calc") { }

        [NetMethod]
        public int Add(int a, int b) { return a + b; }

        [NetMethod("echo")]
        public string Echo(string s, NetServerConnection conn, int n)
        {
            // Uses "-" when the connection has no ClientInfo.
            return s + ":" + n + ":" + (conn.ClientInfo == null ? "-" : conn.ClientInfo.DeviceId);
        }

        [NetMethod]
        public object Back(object value) { return value; }

        [NetMethod]
        public Ticket Twice(Ticket t) { return new Ticket { No = t.No + t.No, Count = t.Count * 2 }; }

        [NetMethod]
        public int Fail(string message) { throw new CodedException(message, 42, "extra"); }

        [NetMethod]
        public long Id(NetServerConnection conn) { return conn.ConnId; }

        [NetMethod]
        public void Push(NetServerConnection conn, string tag, string text) { conn.SendMessage(tag, text); }
    }
}
