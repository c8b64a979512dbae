/*
 * Lists why a connection was closed, with None as zero.
 */
using System;

namespace FenlaTra.Net
{
    public enum ConnectionClosedReason
    {
        None = 0,
        ClientClosed,
        AccessTimeout,
        ServerStopped
    }
}
