/*
 * Lets an exception supply extra text to log with it.
 */
using System;

namespace FenlaTra.Net
{
    /// <summary>
    /// 异常携带的附加日志信息。
    /// </summary>
    public interface IExceptionLogger
    {
        string OtherInfo { get; }
    }
}
