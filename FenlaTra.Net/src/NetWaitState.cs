/*
 * Turns an asynchronous send callback into a blocking wait. FinishCallback, shaped as a
 * NetAsyncCallback, stores the outcome and wakes waiters, and WaitResult blocks until that
 * happens.
 */
using System;

namespace FenlaTra.Net
{
    internal class NetWaitState
    {
        private bool finished;
        private bool success;
        private object result;
        private object lockObject = new object();
        private const int CT_WaitTimeout = 30 * 1000;

        public void FinishCallback(NetConnection conn, bool success, object result, object state)
        {
            this.success = success;
            this.result = result;
            finished = true;
            lock (lockObject)
            {
                System.Threading.Monitor.PulseAll(lockObject);
            }
        }

        public object WaitResult()
        {
            return WaitResult(CT_WaitTimeout);
        }

        /// <summary>
        /// finished is rechecked under the lock, so a pulse just before Wait is not missed. On
        /// timeout without a result this throws TimeoutException, and a failed outcome rethrows the
        /// stored Exception.
        /// </summary>
        public object WaitResult(int timeout)
        {
            if (!finished)
            {
                bool pulsed = true;
                lock (lockObject)
                {
                    if (!finished)
                    {
                        pulsed = System.Threading.Monitor.Wait(lockObject, timeout);
                    }
                }
                if (!pulsed && !finished)
                {
                    throw new TimeoutException(string.Format("等待结果超时，超时时间：{0}。", timeout));
                }
            }
            if (!success)
            {
                throw (Exception)(result);
            }


            return result;
        }
    }
}
