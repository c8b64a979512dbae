/*
 * Names the client connection states, with Empty as 0 and each other state equal to its
 * NetConnection.STS_ flag.
 */
using System;

namespace FenlaTra.Net
{
    /// <summary>
    /// 客户端连线状态，与NetConnection.STS_*是同一组标志。
    /// </summary>
    static class ConnectStatus
    {
        public const int Empty = 0;
        public const int CONNECTING = NetConnection.STS_Connecting;
        public const int ESTABLISHED = NetConnection.STS_Connected;
        public const int DISCONNECTED = NetConnection.STS_Disconnect;
        public const int Closed = NetConnection.STS_Closed;
        public const int RECONNECTING = NetConnection.STS_Reconnecting;
    }
}
