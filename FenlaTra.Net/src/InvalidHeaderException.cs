/*
 * Exception that keeps a message and the inner exception that caused it.
 */
using System;

namespace FenlaTra.Net
{
    /// <summary>
    /// 指令头无法解密或验证失败。
    /// </summary>
    public class InvalidHeaderException : Exception
    {
        public InvalidHeaderException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
