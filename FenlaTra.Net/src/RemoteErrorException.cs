/*
 * Carries an error reported by the remote side; the message, code, data and stack trace are copied
 * from a NetErrorResult when it is constructed.
 */
using System;

namespace FenlaTra.Net
{
    /// <summary>
    /// 服务器返回的异常。
    /// </summary>
    public class RemoteErrorException : Exception, IRemoteError, IExceptionLogger
    {
        private short errorCode;
        private object errorData;
        private string remoteTrace;

        /// <summary>
        /// The constructor is internal, so only this assembly creates these exceptions from
        /// received results.
        /// </summary>
        internal RemoteErrorException(NetErrorResult result)
            : base(result.Message)
        {
            errorCode = result.Code;
            errorData = result.Data;
            remoteTrace = result.Stacktrace;
        }

        public short ErrorCode
        {
            get { return errorCode; }
        }

        public object ErrorData
        {
            get { return errorData; }
        }

        public string OtherInfo
        {
            // Returns null when the remote trace is empty, otherwise the trace under a heading
            // line.
            get { return String.IsNullOrEmpty(remoteTrace) ? null : "[Remote Trace]\r\n" + remoteTrace; }
        }
    }
}
