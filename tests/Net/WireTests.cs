/*
 * Unit tests for the wire-level pieces of the networking library: the pooled CacheStream,
 * FixedReadStream, BufferPool, SafeChannel, the typed WriteObject/ReadObject encoding, the
 * big-endian number helpers and the RSA and AES helpers. Test data comes from a Random seeded with
 * the length, so each size gives the same bytes every run. TrickleStream forces one-byte reads,
 * which exposes any code that expects a full buffer from a single Read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using FenlaTra.Net;
using Xunit;

namespace Tests.Net
{
    public class WireTests
    {
        private static byte[] Bytes(int count)
        {
            var data = new byte[count];
            // Seeding with count makes Bytes(21) the same 21 bytes in every test and every run.
            new Random(count).NextBytes(data);
            return data;
        }

        private static byte[] Content(IList<ArraySegment<byte>> segments)
        {
            return segments.SelectMany(s => s).ToArray();
        }

        /// <summary>Source that hands out at most one byte per Read, like a slow socket.</summary>
        private sealed class TrickleStream : MemoryStream
        {
            public bool Closed;
            public TrickleStream(byte[] data) : base(data) { }
            public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, Math.Min(count, 1)); }
            /// <summary>
            /// Records disposal, so a test can check that a wrapper left its source open.
            /// </summary>
            protected override void Dispose(bool disposing) { Closed = true; base.Dispose(disposing); }
        }

        [Fact]
        public void CacheStreamSpansBlocksAndBackfillsReservedBytes()
        {
            // The pool hands out 8-byte blocks, so the 25 bytes below span four blocks, with one
            // byte in the last.
            var pool = new BufferPool(8, 16);
            var data = Bytes(21);
            using (var stream = new CacheStream(pool, 2))
            {
                // Reserves four bytes for a length header and returns where they start, 0.
                Assert.Equal(0, stream.Skip(4));
                stream.Write(data, 0, data.Length);
                // Goes back to offset 0 and returns the end, 25 (4 reserved + 21 data).
                // ResumeWrite(end) restores the position once the header has been written.
                int end = stream.SuspendWrite(0);
                NetUtils.WriteInteger(stream, data.Length);
                stream.ResumeWrite(end);

                Assert.Equal(25, end);
                Assert.Equal(25, stream.Length);
                var expected = new byte[] { 0, 0, 0, 21 }.Concat(data).ToArray();

                // Fill(Stream) writes the whole content from offset 0 wherever Position is.
                var copy = new MemoryStream();
                stream.Fill(copy);
                Assert.Equal(expected, copy.ToArray());

                var segments = new List<ArraySegment<byte>>();
                // Fill returns the total byte count and appends segments that cover all four
                // blocks.
                Assert.Equal(25, stream.Fill(segments));
                Assert.Equal(expected, Content(segments));
                Assert.Equal(expected, Content(stream.CreateArraySegments()));

                stream.Position = 0;
                var read = new byte[40];
                Assert.Equal(25, stream.Read(read, 0, 40));
                Assert.Equal(expected, read.Take(25).ToArray());
                // At the end of the content Read returns 0, as any Stream does.
                Assert.Equal(0, stream.Read(read, 0, 40));
            }
        }

        [Fact]
        public void CacheStreamGivesBlocksBackToPoolOnDispose()
        {
            var pool = new BufferPool(8, 16);
            byte[] first;
            using (var stream = new CacheStream(pool, 1))
            {
                stream.Write(Bytes(3), 0, 3);
                // Keeps the first block so the test can see the pool hand the same array out
                // again.
                first = stream.CreateArraySegments()[0].Array;
            }
            // Dispose gave the block back, and it is the next one GetBuffer returns.
            Assert.Same(first, pool.GetBuffer());
        }

        [Fact]
        public void FixedReadStreamFillsRequestThenEndsAtBlockWithoutClosingSource()
        {
            var data = Bytes(10);
            var source = new TrickleStream(data);
            var buffer = new byte[16];
            // Limits reading to the first 6 bytes of the source.
            using (var block = new FixedReadStream(source, 6))
            {
                // The source gives one byte per call, but Read keeps reading until all 4 bytes
                // arrive. The next request for 10 gets only the 2 bytes left under the limit.
                Assert.Equal(4, block.Read(buffer, 0, 4));
                Assert.Equal(2, block.Read(buffer, 4, 10));
                Assert.Equal(0, block.Read(buffer, 6, 10));
            }
            Assert.Equal(data.Take(6).ToArray(), buffer.Take(6).ToArray());
            // Disposing the limited stream leaves the source open, so the next reader starts at
            // byte 6.
            Assert.False(source.Closed);

            // -1 means no limit: it reads until the source ends, which leaves 4 bytes.
            using (var rest = new FixedReadStream(source, -1))
            {
                Assert.Equal(4, rest.Read(buffer, 0, 16));
            }
            Assert.Equal(data.Skip(6).ToArray(), buffer.Take(4).ToArray());
        }

        [Fact]
        public void BufferPoolHandsOutExactSizeAndKeepsOnlyItsOwnUpToMax()
        {
            // Buffers are 32 bytes, and the pool keeps at most one.
            var pool = new BufferPool(32, 1);
            var a = pool.GetBuffer();
            var b = pool.GetBuffer();
            Assert.Equal(32, a.Length);
            Assert.NotSame(a, b);

            // The 16-byte array and null are ignored. a is kept, and b is dropped because the pool
            // already holds its one buffer, so the second GetBuffer makes a new array.
            pool.ReturnBuffer(new byte[16]);
            pool.ReturnBuffer(null);
            pool.ReturnBuffer(a);
            pool.ReturnBuffer(b);
            Assert.Same(a, pool.GetBuffer());
            Assert.NotSame(b, pool.GetBuffer());
        }

        [Fact]
        public void SafeChannelIsFifoWithPushHeadAndClearMovesAllInOrder()
        {
            var channel = new SafeChannel<int>();
            channel.Push(2);
            channel.Push(3);
            // PushHead puts 1 in front of 2 and 3.
            channel.PushHead(1);
            int value;
            Assert.True(channel.TryPop(out value));
            Assert.Equal(1, value);

            channel.Push(4);
            var removed = new List<int> { 0 };
            // Clear appends every item in queue order after the list's existing 0, then empties
            // the channel.
            channel.Clear(removed);
            Assert.Equal(new[] { 0, 2, 3, 4 }, removed);
            Assert.Equal(0, channel.Count);
            Assert.False(channel.TryPop(out value));
        }

        /// <summary>
        /// Covers each supported kind plus edge values: null, an empty string, non-ASCII text, the
        /// largest decimal, a far-off date and a 1500-byte array.
        /// </summary>
        public static IEnumerable<object[]> Values()
        {
            yield return new object[] { null };
            yield return new object[] { true };
            yield return new object[] { (byte)255 };
            yield return new object[] { (short)-12345 };
            yield return new object[] { -123456789 };
            yield return new object[] { long.MinValue };
            yield return new object[] { 0.5f };
            yield return new object[] { -2.75 };
            yield return new object[] { 79228162514264337593543950335m };
            yield return new object[] { new DateTime(2073, 12, 31, 23, 59, 58) };
            yield return new object[] { "" };
            yield return new object[] { "收银 ✓" };
            yield return new object[] { Bytes(1500) };
        }

        [Theory]
        [MemberData(nameof(Values))]
        public void WriteObjectReadObjectRoundTripsEachKind(object value)
        {
            using (var stream = new CacheStream(NetUtils.DataBuffers, 2))
            {
                NetUtils.WriteObject(stream, value);
                // A second value after the first shows that ReadObject consumes exactly what
                // WriteObject wrote.
                NetUtils.WriteObject(stream, 7);
                stream.Position = 0;
                Assert.Equal(value, NetUtils.ReadObject(stream));
                Assert.Equal(7, NetUtils.ReadObject(stream));
            }
        }

        [Fact]
        public void StreamAndRegisteredContractAreWrittenAsTheirKinds()
        {
            NetUtils.RegisterTypes(typeof(Ticket));
            using (var stream = new CacheStream(NetUtils.DataBuffers, 2))
            {
                // A Stream is written as its bytes and read back as a byte array, not as a stream.
                NetUtils.WriteObject(stream, new MemoryStream(new byte[] { 9, 8 }));
                NetUtils.WriteObject(stream, new Ticket { No = "T", Count = 3 });
                stream.Position = 0;
                Assert.Equal(new byte[] { 9, 8 }, NetUtils.ReadObject(stream));
                var ticket = (Ticket)NetUtils.ReadObject(stream);
                Assert.Equal("T", ticket.No);
                Assert.Equal(3, ticket.Count);
            }
        }

        [Fact]
        public void UnsupportedKindsAreRefused()
        {
            using (var stream = new CacheStream(NetUtils.DataBuffers, 1))
            {
                // char and generic lists are not supported kinds, and both are refused with
                // ArgumentOutOfRangeException.
                Assert.Throws<ArgumentOutOfRangeException>(() => NetUtils.WriteObject(stream, 'c'));
                Assert.Throws<ArgumentOutOfRangeException>(() => NetUtils.WriteObject(stream, new List<int>()));
            }
        }

        [Fact]
        public void NumbersAreBigEndianAndShortReadsThrow()
        {
            using (var stream = new CacheStream(NetUtils.DataBuffers, 1))
            {
                // Values are written high byte first, so 0x0102 becomes 1, 2. A null string is
                // written as four 0xFF bytes.
                NetUtils.WriteShort(stream, 0x0102);
                NetUtils.WriteInteger(stream, 0x03040506);
                NetUtils.WriteLong(stream, 0x0708090A0B0C0D0EL);
                NetUtils.WriteString(stream, null);
                stream.Position = 0;
                var segments = stream.CreateArraySegments();
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 255, 255, 255, 255 }, Content(segments));
                Assert.Equal(0x0102, NetUtils.ReadShort(stream));
                Assert.Equal(0x03040506, NetUtils.ReadInteger(stream));
                Assert.Equal(0x0708090A0B0C0D0EL, NetUtils.ReadLong(stream));
                Assert.Null(NetUtils.ReadString(stream));
                // The null string used up the last four bytes, so the next four-byte read has
                // nothing and throws.
                Assert.ThrowsAny<Exception>(() => NetUtils.ReadInteger(stream));
            }
        }

        [Fact]
        public void RsaRoundTripsDataLongerThanOneBlock()
        {
            string privateKey, publicKey;
            // The ciphertext comes in 128-byte blocks; the 300 input bytes take three of them,
            // giving 384 bytes.
            NetUtils.RSACreate(out privateKey, out publicKey);
            var data = Bytes(300);
            var encrypted = new MemoryStream();
            NetUtils.RSAEncrypt(publicKey, new MemoryStream(data), encrypted);
            Assert.Equal(3 * 128, encrypted.Length);

            var decrypted = new MemoryStream();
            encrypted.Position = 0;
            // Decryption reads through a trickling, length-limited stream, so it has to gather
            // each 128-byte block across many one-byte reads.
            NetUtils.RSADecrypt(privateKey, new FixedReadStream(new TrickleStream(encrypted.ToArray()), (int)encrypted.Length), decrypted);
            Assert.Equal(data, decrypted.ToArray());
        }

        [Fact]
        public void AesRoundTripsBlocksAndStreams()
        {
            var key = Bytes(16);
            var data = Bytes(100);
            var encrypted = NetUtils.AesEncrypt(key, data, 0, data.Length);
            // 100 bytes are padded up to the next 16-byte AES block, 112, and nothing else is
            // added to the output.
            Assert.Equal(112, encrypted.Length);
            Assert.Equal(data, NetUtils.AesDecrypt(key, encrypted, 0, encrypted.Length));
            // 15 bytes is not a valid AES key size, so decryption throws.
            Assert.ThrowsAny<CryptographicException>(() => NetUtils.AesDecrypt(Bytes(15), encrypted, 0, encrypted.Length));

            var sink = new MemoryStream();
            using (var enc = NetUtils.GetAESEncryptStream(key, sink))
            {
                enc.Write(data, 0, data.Length);
            }
            // The stream form produces exactly the bytes of the array form.
            Assert.Equal(encrypted, sink.ToArray());
            using (var dec = NetUtils.GetAESDecryptStream(key, new MemoryStream(encrypted)))
            {
                var back = new byte[200];
                // With no limit, FixedReadStream keeps reading the decrypt stream until it ends
                // and collects all 100 bytes.
                Assert.Equal(100, new FixedReadStream(dec, -1).Read(back, 0, 200));
                Assert.Equal(data, back.Take(100).ToArray());
            }
        }
    }
}
