/*
 * Wraps an asynchronous callback so that cleanup always follows it. Each Create overload stores
 * the callback and its optional cleanup targets in a new NetAsyncWork, then returns a delegate
 * bound to that instance's Execute or NetExecute. When the delegate fires, the callback runs and
 * any exception it throws is logged instead of escaping. After that, the attached object is
 * released and the buffer is returned to its pool.
 */
using System;

namespace FenlaTra.Net {
	public class NetAsyncWork {
		private AsyncCallback callback;
		private NetAsyncCallback netCallback;
		/// <summary>
		/// Passed to NetUtils.ReleaseObject after the callback, which disposes it when it
		/// implements IDisposable.
		/// </summary>
		private object releaseObject;
		/// <summary>
		/// Pool and buffer work as a pair: the buffer is returned only when both are set.
		/// </summary>
		private BufferPool pool;
		private byte[] buffer;

		public static AsyncCallback Create(AsyncCallback callback) {
			NetAsyncWork w = new NetAsyncWork() { callback = callback };
			// The returned delegate references this instance, so the stored fields stay reachable
			// until the callback fires.
			return w.Execute;
		}
		public static AsyncCallback Create(AsyncCallback callback, object releaseObject) {
			NetAsyncWork w = new NetAsyncWork() { callback = callback, releaseObject = releaseObject };
			return w.Execute;
		}
		public static AsyncCallback Create(AsyncCallback callback, BufferPool pool, byte[] buffer) {
			NetAsyncWork w = new NetAsyncWork() { callback = callback, pool = pool, buffer = buffer };
			return w.Execute;
		}

		public static NetAsyncCallback Create(NetAsyncCallback callback) {
			NetAsyncWork w = new NetAsyncWork() { netCallback = callback };
			return w.NetExecute;
		}
		public static NetAsyncCallback Create(NetAsyncCallback callback, object releaseObject) {
			NetAsyncWork w = new NetAsyncWork() { netCallback = callback, releaseObject = releaseObject };
			return w.NetExecute;
		}
		public static NetAsyncCallback Create(NetAsyncCallback callback, BufferPool pool, byte[] buffer) {
			NetAsyncWork w = new NetAsyncWork() { netCallback = callback, pool = pool, buffer = buffer };
			return w.NetExecute;
		}

		private void Execute(IAsyncResult asyncResult) {
			try {
				callback(asyncResult);
			} catch (Exception err) {
				NetUtils.LogError(err);
			} finally {
				// Cleanup is in finally so it runs whether the callback returns or throws, and it
				// runs again on every invocation of the delegate.
				if (releaseObject != null)
					NetUtils.ReleaseObject(releaseObject);
				if (pool != null && buffer != null)
					pool.ReturnBuffer(buffer);
			}
		}

		private void NetExecute(NetConnection conn, bool success, object result, object state) {
			try {
				// Same order as Execute: the callback first, then exception logging, then release
				// and buffer return.
				netCallback(conn, success, result, state);
			} catch (Exception err) {
				NetUtils.LogError(err);
			} finally {
				if (releaseObject != null)
					NetUtils.ReleaseObject(releaseObject);
				if (pool != null && buffer != null)
					pool.ReturnBuffer(buffer);
			}
		}
	}
}
