/*
 * Recycles byte arrays of one fixed size. GetBuffer pops a stored array or allocates a new one,
 * and ReturnBuffer pushes arrays back up to a cap, with every stack access made under a lock on
 * the stack.
 */
using System;
using System.Collections.Generic;

namespace FenlaTra.Net
{
    /// <summary>
    /// 同样大小的字节数组的缓存池。
    /// </summary>
    public class BufferPool
    {
        private int bufferSize;
        private int maxCount;
        private Stack<byte[]> buffers = new Stack<byte[]>();

        /// <summary>
        /// Uses a default cap of 64 stored arrays.
        /// </summary>
        public BufferPool(int bufferSize)
            : this(bufferSize, 64)
        {
        }

        public BufferPool(int bufferSize, int maxCount)
        {
            this.bufferSize = bufferSize;
            this.maxCount = maxCount;
        }

        public int BufferSize
        {
            get { return bufferSize; }
        }

        public byte[] GetBuffer()
        {
            lock (buffers)
            {
                if (buffers.Count > 0)
                {
                    // Arrays are handed out without clearing, so a reused one still holds its
                    // previous contents.
                    return buffers.Pop();
                }
            }
            return new byte[bufferSize];
        }

        /// <summary>
        /// 只收回本池大小的数组，最多保存maxCount个。
        /// </summary>
        public void ReturnBuffer(byte[] buffer)
        {
            if (buffer == null || buffer.Length != bufferSize)
            {
                return;
            }
            lock (buffers)
            {
                // Once maxCount arrays are stored, further returned arrays are dropped for the
                // garbage collector.
                if (buffers.Count < maxCount)
                {
                    buffers.Push(buffer);
                }
            }
        }
    }
}
