/*
 * Carries one asynchronous socket operation for a NetConnection: the socket it ran on, a values
 * array read back by index, an object to release, and the user callback with its state.
 * NetConnection builds one for each queued send or pending receive, and later calls DoSuccess or
 * DoFails on it.
 */
using System;
using System.Net.Sockets;

namespace FenlaTra.Net
{
    internal class NetAsyncState
    {
        private NetConnection conn;
        private NetAsyncCallback callback;
        private object state;

        private Socket socket;
        private object[] values;
        private object releaseObject;

        public NetAsyncState(NetConnection conn, Socket socket, NetAsyncCallback callback, object state)
        {
            this.conn = conn;
            this.socket = socket;
            this.callback = callback;
            this.state = state;
        }

        /// <summary>
        /// Replaces the whole values array and returns this, so it can be chained with SetReleases.
        /// Receives store the head buffer at index 0. Sends store the id at index 0 and the
        /// CacheStream at index 1.
        /// </summary>
        public NetAsyncState Reset(params object[] values)
        {
            this.values = values;

            return this;
        }

        public NetAsyncState SetReleases(object releaseObject)
        {
            this.releaseObject = releaseObject;

            return this;
        }

        /// <summary>
        /// An index outside the array set by Reset, or a type that does not match the stored value,
        /// throws.
        /// </summary>
        public T GetValue<T>(int valueIndex)
        {
            return (T)(values[valueIndex]);
        }

        public Socket Socket
        {
            get { return socket; }
        }

        /// <summary>
        /// Exceptions from the callback are logged rather than passed on. The release object is
        /// freed in the same guarded block, after the callback.
        /// </summary>
        public void DoSuccess(object result)
        {
            if (callback != null)
            {
                try
                {
                    callback(conn, true, result, state);
                }
                catch (Exception err)
                {
                    NetUtils.LogError(err);
                }
                finally
                {
                    NetUtils.ReleaseObject(releaseObject);
                }
            }
        }

        public void DoFails(Exception error)
        {
            if (callback != null)
            {
                try
                {
                    callback(conn, false, error, state);
                }
                catch (Exception err)
                {
                    NetUtils.LogError(err);
                }
                finally
                {
                    NetUtils.ReleaseObject(releaseObject);
                }
            }
        }
    }
}
