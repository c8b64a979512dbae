using System;

namespace FenlaTra.Net
{
    /// <summary>
    /// 异步操作完成时的回调：成功时result为结果，失败时为异常。
    /// </summary>
    public delegate void NetAsyncCallback(NetConnection conn, bool success, object result, object state);
}
