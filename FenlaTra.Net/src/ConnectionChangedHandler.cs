using System;

namespace FenlaTra.Net
{
    /// <summary>
    /// 服务器上的连线建立或关闭。
    /// </summary>
    public delegate void ConnectionChangedHandler(ConnectionOperate operate, NetServerConnection conn);
}
