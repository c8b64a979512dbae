/*
 * Provides a seekable read-write memory stream whose bytes live in fixed-size blocks borrowed from
 * a BufferPool, with the position mapped to a block index and offset. Skip reserves bytes to fill
 * in later through SuspendWrite and ResumeWrite. Fill and CreateArraySegments hand out the
 * contents block by block without joining them. Dispose gives every block back to the pool and
 * empties the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FenlaTra.Net
{
    /// <summary>
    /// 由缓存池中的数组组成的内存流，Dispose时把数组还给缓存池。
    /// </summary>
    public class CacheStream : Stream
    {
        private BufferPool pool;
        private List<byte[]> blocks;
        private int blockSize;
        /// <summary>
        /// Marks the end of the data, which can be less than the total size of the blocks held.
        /// </summary>
        private long length;
        private long position;

        public CacheStream(BufferPool pool, int capacity)
        {
            this.pool = pool;
            this.blockSize = pool.BufferSize;
            // capacity only presizes the block list; no pool buffers are taken until data needs
            // them.
            this.blocks = new List<byte[]>(capacity);
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override long Length
        {
            get { return length; }
        }

        public override long Position
        {
            get { return position; }
            set { position = value; }
        }

        private void EnsureCapacity(long size)
        {
            // Blocks are only added and are never released before Dispose; with 1024-byte blocks,
            // a size of 2500 brings the list to three blocks.
            while ((long)blocks.Count * blockSize < size)
            {
                blocks.Add(pool.GetBuffer());
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            long left = length - position;
            if (left <= 0)
            {
                return 0;
            }
            int total = (int)Math.Min(count, left);
            int done = 0;
            while (done < total)
            {
                // For example, position 1500 with 1024-byte blocks reads from block 1 at offset
                // 476.
                int index = (int)(position / blockSize);
                int blockOffset = (int)(position % blockSize);
                int size = Math.Min(total - done, blockSize - blockOffset);
                Buffer.BlockCopy(blocks[index], blockOffset, buffer, offset + done, size);
                done += size;
                position += size;
            }
            return total;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Blocks must exist up to the end of the write before copying, or blocks[index] would
            // be out of range.
            EnsureCapacity(position + count);
            int done = 0;
            while (done < count)
            {
                int index = (int)(position / blockSize);
                int blockOffset = (int)(position % blockSize);
                int size = Math.Min(count - done, blockSize - blockOffset);
                Buffer.BlockCopy(buffer, offset + done, blocks[index], blockOffset, size);
                done += size;
                position += size;
            }
            // Overwriting earlier bytes leaves length unchanged; only writing past the end extends
            // it.
            if (position > length)
            {
                length = position;
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            if (origin == SeekOrigin.Current)
            {
                offset += position;
            }
            else if (origin == SeekOrigin.End)
            {
                offset += length;
            }
            // The target is stored without range checks, as the Position setter does.
            position = offset;
            return position;
        }

        public override void SetLength(long value)
        {
            // Shrinking keeps the blocks and moves only the end, pulling the position back if it
            // lay past the new end.
            EnsureCapacity(value);
            length = value;
            if (position > length)
            {
                position = length;
            }
        }

        public override void Flush()
        {
        }

        /// <summary>
        /// 在当前位置预留count个字节（稍后再写入），返回其开始位置。
        /// </summary>
        public int Skip(int count)
        {
            int start = (int)position;
            EnsureCapacity(position + count);
            position += count;
            if (position > length)
            {
                length = position;
            }
            return start;
        }

        /// <summary>
        /// 移到之前的位置写入，返回当前位置，以便ResumeWrite回到原处。
        /// </summary>
        public int SuspendWrite(int position)
        {
            // Typical use is start = Skip(4), write the body, old = SuspendWrite(start), write the
            // 4 reserved bytes, then ResumeWrite(old). Length is untouched because the back-fill
            // lies inside the existing data.
            int old = (int)this.position;
            this.position = position;
            return old;
        }

        public void ResumeWrite(int position)
        {
            this.position = position;
        }

        public void WriteFrom(Stream src)
        {
            src.CopyTo(this);
        }

        /// <summary>
        /// 把全部内容（从0到Length）加到segments中，返回字节数。
        /// </summary>
        public int Fill(List<ArraySegment<byte>> segments)
        {
            long left = length;
            for (int i = 0; left > 0; i++)
            {
                // Only the last block is partial; a length of 2500 with 1024-byte blocks gives
                // segments of 1024, 1024 and 452 bytes.
                int size = (int)Math.Min(left, blockSize);
                segments.Add(new ArraySegment<byte>(blocks[i], 0, size));
                left -= size;
            }
            return (int)length;
        }

        /// <summary>
        /// 把全部内容（从0到Length）写到dest中，与当前位置无关。
        /// </summary>
        public void Fill(Stream dest)
        {
            long left = length;
            for (int i = 0; left > 0; i++)
            {
                int size = (int)Math.Min(left, blockSize);
                dest.Write(blocks[i], 0, size);
                left -= size;
            }
        }

        public IList<ArraySegment<byte>> CreateArraySegments()
        {
            // The segments point into the pooled blocks themselves, so they are only meaningful
            // until Dispose returns those blocks to the pool for reuse.
            List<ArraySegment<byte>> segments = new List<ArraySegment<byte>>(blocks.Count);
            Fill(segments);
            return segments;
        }

        protected override void Dispose(bool disposing)
        {
            if (blocks.Count > 0)
            {
                foreach (byte[] block in blocks)
                {
                    pool.ReturnBuffer(block);
                }
                // Clearing the list keeps a second Dispose from returning the same blocks twice.
                blocks.Clear();
                length = 0;
                position = 0;
            }
            base.Dispose(disposing);
        }
    }
}
