/*
 * Exposes a short error code and an attached data object.
 */
using System;

namespace FenlaTra.Net
{
    /// <summary>
    /// 发送到客户端的异常码和异常数据。
    /// </summary>
    public interface IRemoteError
    {
        short ErrorCode { get; }
        object ErrorData { get; }
    }
}
