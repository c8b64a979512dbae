/*
 * Provides a forward-only read stream over either a socket or another stream, limited to a byte
 * count given at construction; a negative count means no limit. Each Read loops on the source
 * until the request is filled or the source returns nothing, then charges the bytes read against
 * the remaining allowance. Seeking, writing and getting the length all throw.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace FenlaTra.Net
{
    /// <summary>
    /// 只读取源中接下来的length个字节（-1为不限），不关闭源。
    /// </summary>
    public class FixedReadStream : Stream
    {
        private Socket socket;
        private Stream stream;
        /// <summary>
        /// Holds the bytes still allowed: negative for unlimited, zero once the block is used up.
        /// </summary>
        private long left;

        public FixedReadStream(Socket socket, int length)
        {
            this.socket = socket;
            this.left = length;
        }

        public FixedReadStream(Stream src, int length)
        {
            this.stream = src;
            this.left = length;
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// 一直读到count个字节，或读完本块，或源已结束。
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // For example, with 100 bytes left, a request for 4096 reads at most 100.
            if (left >= 0 && count > left)
            {
                count = (int)left;
            }
            int done = 0;
            while (done < count)
            {
                int size = socket != null
                    ? socket.Receive(buffer, offset + done, count - done, SocketFlags.None)
                    : stream.Read(buffer, offset + done, count - done);
                // A return of 0 means the socket peer shut down or the stream ended, so the loop
                // stops short.
                if (size <= 0)
                {
                    break;
                }
                done += size;
            }
            // Only a positive allowance is charged, so -1 stays unlimited; 100 left minus 100 read
            // reaches 0, and later Reads return 0.
            if (left > 0)
            {
                left -= done;
            }
            return done;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }
    }
}
