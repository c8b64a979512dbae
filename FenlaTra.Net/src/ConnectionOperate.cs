/*
 * Tells whether a connection was just opened or just closed.
 */
using System;

namespace FenlaTra.Net
{
    public enum ConnectionOperate
    {
        Connected,
        Closed
    }
}
