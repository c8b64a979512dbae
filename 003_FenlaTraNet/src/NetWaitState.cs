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

        public void FinishCallback(NetConnection conn, bool succes, object result, object state)
        {
            success = succes;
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

        public object WaitResult(int timeout)
        {
            if (!finished)
            {
                bool pulled = true;
                lock (lockObject)
                {
                    if (!finished)
                    {
                        pulled = System.Threading.Monitor.Wait(lockObject, timeout);
                    }
                }
                if (!pulled && !finished)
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
