using System;

namespace FenlaTra.Net
{
    /// <summary>
    /// 处理服务器推送的消息。
    /// </summary>
    public delegate void ProcessMessageHandler(NetConnection conn, string tag, object message);
}
