/*
 * Frames objects into an encrypted header plus a compressed, encrypted body and moves them over a
 * socket. Sends go into a queue: CheckStartSend drains it in batches of about SendBlockSize bytes
 * with one BeginSend, and DoSendCallback then either starts the next batch or requeues the batch
 * and disconnects. Receiving reads one fixed-size head buffer and reads the body synchronously
 * inside DeserializeObject. It then issues the next receive before passing the result to
 * OnDataReceived. Every state change goes through the shared status bit field, and derived classes
 * supply the body reader, the result handler and Reconnect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace FenlaTra.Net
{
    public abstract class NetConnection
    {
        /// <summary>
        /// Each status is a distinct bit, so several can be held at once in the status field.
        /// </summary>
        public const int STS_Connecting = 1;
        public const int STS_Connected = 2;
        public const int STS_Disconnect = 4;
        public const int STS_Closed = 8;
        public const int STS_Sending = 16;
        public const int STS_Receiving = 32;
        public const int STS_Reconnecting = 64;

        /// <summary>
        /// Byte threshold for batching: CheckStartSend keeps adding queued streams while the
        /// running total is below it.
        /// </summary>
        private const int SendBlockSize = 32768;

        private Socket socket;
        private SafeChannel<NetAsyncState> sendList = new SafeChannel<NetAsyncState>();
        private byte[] headKey;
        private byte[] bodyKey;
        private byte headCheck;
        private AsyncCallback sendCallback;
        private AsyncCallback receiveCallback;
        /// <summary>
        /// Bit field of the STS_ flags. It is read and changed only by passing it by reference to
        /// NetUtils.CheckInclude.
        /// </summary>
        private int status;
        /// <summary>
        /// Environment.TickCount of the last successful send, receive or reconnect.
        /// NetServerConnection.CheckInvalid compares against it to find idle connections.
        /// </summary>
        private int lastAccess;

        public NetConnection()
        {
            sendCallback = NetAsyncWork.Create(DoSendCallback);
            receiveCallback = NetAsyncWork.Create(DoReceiveAsync);
        }

        /// <summary>
        /// Completes a head read started by StartReceiving. EndReceive may return a short count, so
        /// the loop tops the buffer up with blocking Receive calls until it is full. A count of 0
        /// means the peer closed; success then stays false and the finally block disconnects. A
        /// full head is decoded, and any body is read off the socket inside DeserializeObject,
        /// before the finally block issues the next receive. The next read therefore starts at the
        /// following header.
        /// </summary>
        private void DoReceiveAsync(IAsyncResult asyncResult)
        {
            var state = (NetAsyncState)asyncResult.AsyncState;
            var s = state.Socket;
            var data = state.GetValue<byte[]>(0);

            bool success = false;
            bool deserializeSuccess = false;

            NetHeader header = null;
            object result = null;
            try
            {
                int size = s.EndReceive(asyncResult);
                int read;
                // Example: if the buffer were 32 bytes and EndReceive returned 20, Receive is
                // asked for up to 12 more bytes at offset 20.
                while (size > 0 && size < data.Length && (read = s.Receive(data, size, data.Length - size, SocketFlags.None)) > 0)
                {
                    size += read;
                }

                if (size == data.Length)
                {
                    try
                    {
                        result = DeserializeObject(s, data, GetBodyReceiver(), out header);
                        deserializeSuccess = true;
                    }
                    catch (InvalidHeaderException)
                    {
                        throw;
                    }
                    catch (Exception err)
                    {
                        NetUtils.LogError(err);
                        result = err;
                    }

                    success = true;
                }
                else if (size > 0)
                {
                    throw new Exception(string.Format("无法读取到足够的结果头数据(size: {0})。", size));
                }
            }
            catch (Exception err)
            {
                if (CheckStatus(0, NetConnection.STS_Closed))
                {
                    NetUtils.LogError(err);
                }
            }
            finally
            {
                // StartReceiving lists STS_Receiving among its excluded flags, so the flag must be
                // removed before the restart below.
                CheckIncludeStatus(0, STS_Receiving, 0, 0);

                // The pooled head buffer is returned on every path, including failures.
                NetUtils.HeadBuffers.ReturnBuffer(data);

                if (!success || CheckStatus(STS_Disconnect | STS_Closed, 0))
                {
                    Disconnect();
                }
                else
                {
                    RefreshLastAccess();

                    StartReceiving();
                }
            }

            // This runs after the next receive is already pending and outside the try block. An
            // exception from the handler therefore does not change the connection state set above.
            if (success)
            {
                OnDataReceived(header, deserializeSuccess, result);
            }
        }

        protected abstract object GetBodyReceiver();

        protected abstract void OnDataReceived(NetHeader header, bool isDeserializeSuccess, object result);

        /// <summary>
        /// Completes a batch started by CheckStartSend. AsyncState is the socket plus the list of
        /// NetAsyncState entries it carried.
        /// </summary>
        private void DoSendCallback(IAsyncResult asyncResult)
        {
            var state = (object[])asyncResult.AsyncState;
            var s = (Socket)(state[0]);
            var states = (List<NetAsyncState>)(state[1]);

            Exception error = null;
            try
            {
                s.EndSend(asyncResult);
            }
            catch (Exception err)
            {
                error = err;
            }
            finally
            {
                // STS_Sending is cleared on every outcome, matching the flag CheckStartSend added.
                CheckIncludeStatus(0, STS_Sending, 0, 0);
            }

            if (error != null)
            {
                // sendList.Clear is handed the batch list, and every entry of that list then gets
                // DoFails with the send error.
                if (CheckStatus(STS_Closed, 0))
                {
                    sendList.Clear(states);

                    foreach (var itm in states)
                    {
                        itm.DoFails(error);
                    }
                }
                else
                {
                    // Otherwise the batch is pushed back from last to first onto the head. Items
                    // A, B, C then sit at the front as A, B, C and are resent in order.
                    for (int i = states.Count - 1; i >= 0; i--)
                    {
                        sendList.PushHead(states[i]);
                    }

                    Disconnect();
                    return;
                }
            }
            else
            {
                RefreshLastAccess();

                // Draining continues only while the completed socket is still the current one.
                // After a socket swap, sending resumes through StartSending instead.
                if (s == socket)
                {
                    // The next batch starts before the success callbacks below run.
                    CheckStartSend(socket);
                }

                foreach (var itm in states)
                {
                    itm.DoSuccess(null);
                }
            }
        }

        /// <summary>
        /// Gathers queued sends into one BeginSend. The status call passes STS_Sending as the flag
        /// to add, STS_Connected as required, and STS_Sending with STS_Disconnect as excluded. When
        /// it passes, this caller owns sending until STS_Sending is removed again.
        /// </summary>
        private void CheckStartSend(Socket s)
        {
            if (sendList.Count > 0 && CheckIncludeStatus(STS_Sending, 0, STS_Connected, STS_Sending | STS_Disconnect))
            {
                NetAsyncState firstState;

                if (sendList.TryPop(out firstState))
                {
                    List<NetAsyncState> states = new List<NetAsyncState>();
                    states.Add(firstState);

                    List<ArraySegment<byte>> segments = new List<ArraySegment<byte>>();

                    // Index 1 holds the CacheStream stored by InnerSendAsync. Rewinding to 0 means
                    // a requeued item is sent again from its start.
                    var stream = firstState.GetValue<CacheStream>(1);
                    stream.Position = 0;
                    int size = stream.Fill(segments);

                    NetAsyncState nextState;
                    // Items are popped while the total is below SendBlockSize. Example: streams of
                    // 20000, 10000 and 5000 bytes give totals of 20000, 30000, then 35000, so all
                    // three go and a fourth stays queued. The size test runs before TryPop, so no
                    // item is popped and then left out.
                    if (size < SendBlockSize && sendList.TryPop(out nextState))
                    {
                        do
                        {
                            stream = nextState.GetValue<CacheStream>(1);
                            stream.Position = 0;
                            size += stream.Fill(segments);

                            states.Add(nextState);
                        }
                        while (size < SendBlockSize && sendList.TryPop(out nextState));
                    }

                    try
                    {
                        // The socket and batch list travel as AsyncState for DoSendCallback.
                        s.BeginSend(segments, SocketFlags.None, sendCallback, new object[] { s, states });
                    }
                    catch (Exception err)
                    {
                        NetUtils.LogError(err);

                        // If BeginSend throws, the batch goes back to the head in its original
                        // order, the flag is cleared and the connection is dropped.
                        for (int i = states.Count - 1; i >= 0; i--)
                        {
                            sendList.PushHead(states[i]);
                        }

                        CheckIncludeStatus(0, STS_Sending, 0, 0);
                        Disconnect();
                    }
                }
                else
                {
                    // The queue emptied between the Count check and TryPop, so the flag taken
                    // above is released.
                    CheckIncludeStatus(0, STS_Sending, 0, 0);
                }
            }
        }

        protected Socket Socket
        {
            get { return socket; }
            set { socket = value; }
        }

        protected byte[] HeadKey
        {
            get { return headKey; }
            set { headKey = value; }
        }

        protected byte[] BodyKey
        {
            get { return bodyKey; }
            set { bodyKey = value; }
        }

        protected byte HeadCheck
        {
            get { return headCheck; }
            set { headCheck = value; }
        }

        protected bool CheckStatus(int inclusiveCheck, int exclusiveCheck)
        {
            // Passes zero for both added and removed, so it only checks flags.
            return NetUtils.CheckInclude(ref status, 0, 0, inclusiveCheck, exclusiveCheck);
        }

        protected bool CheckIncludeStatus(int added, int removed, int inclusiveCheck, int exclusiveCheck)
        {
            return NetUtils.CheckInclude(ref status, added, removed, inclusiveCheck, exclusiveCheck);
        }

        /// <summary>
        /// Starts one head read into a pooled buffer. The state has no callback, so its DoSuccess
        /// and DoFails do nothing. The buffer rides at index 0 for DoReceiveAsync.
        /// </summary>
        protected void StartReceiving()
        {
            if (CheckIncludeStatus(STS_Receiving, 0, STS_Connected, STS_Receiving | STS_Disconnect | STS_Closed))
            {
                Socket s = socket;
                var data = NetUtils.HeadBuffers.GetBuffer();
                var state = new NetAsyncState(this, s, null, null);
                try
                {
                    socket.BeginReceive(data, 0, data.Length, SocketFlags.None, receiveCallback, state.Reset(data));
                }
                catch (Exception err)
                {
                    NetUtils.LogError(err);

                    CheckIncludeStatus(0, STS_Receiving, 0, 0);
                    Disconnect();
                }
            }
        }

        /// <summary>
        /// Queues one serialized message. The stream is both the data CheckStartSend sends and the
        /// object released after the callback. sendFirst places it at the head of the queue, ahead
        /// of waiting items but not ahead of a batch already in flight.
        /// </summary>
        protected void InnerSendAsync(int id, CacheStream stream, bool sendFirst, NetAsyncCallback callback, object state)
        {
            var singleState = new NetAsyncState(this, socket, callback, state);
            singleState.Reset(id, stream).SetReleases(stream);

            if (sendFirst)
            {
                sendList.PushHead(singleState);
            }
            else
            {
                sendList.Push(singleState);
            }

            CheckStartSend(socket);
        }

        protected void InnerSendAsync(int id, CacheStream stream, NetAsyncCallback callback, object state)
        {
            InnerSendAsync(id, stream, false, callback, state);
        }

        /// <summary>
        /// On success only the access time is refreshed, and queued items stay for a later send. On
        /// failure, each item sendList.Clear places in the list fails with error.
        /// </summary>
        protected void FinishReconnect(bool success, Exception error)
        {
            if (success)
            {
                RefreshLastAccess();
            }
            else
            {
                List<NetAsyncState> states = new List<NetAsyncState>();
                sendList.Clear(states);

                if (states.Count > 0)
                {
                    foreach (var itm in states)
                    {
                        itm.DoFails(error);
                    }
                }
            }
        }

        /// <summary>
        /// The socket is released only when the status call that adds STS_Disconnect passes, with
        /// STS_Closed and STS_Disconnect as excluded flags. Reconnect runs on every call
        /// regardless.
        /// </summary>
        protected void Disconnect()
        {
            if (CheckIncludeStatus(STS_Disconnect, 0, 0, STS_Closed | STS_Disconnect))
            {
                NetUtils.ReleaseObject(socket);
            }

            Reconnect();
        }

        protected void StartSending()
        {
            CheckStartSend(socket);
        }

        protected abstract void Reconnect();

        internal int LastAccess
        {
            get { return lastAccess; }
        }

        /// <summary>
        /// TickCount wraps about every 24.9 days, so readers compare values by subtraction.
        /// </summary>
        protected void RefreshLastAccess()
        {
            lastAccess = Environment.TickCount;
        }

        protected virtual void OnClose()
        {
        }

        /// <summary>
        /// OnClose runs only when the call that adds STS_Closed passes its STS_Connected and
        /// STS_Closed checks.
        /// </summary>
        public void Close()
        {
            if (CheckIncludeStatus(STS_Closed, 0, STS_Connected, STS_Closed))
            {
                OnClose();
            }
        }

        /// <summary>
        /// Layout is a 4-byte length followed by the RSA-encrypted serialized StartupInfo. The 4
        /// bytes are skipped first and back-filled once the length is known. Example: 256 bytes of
        /// ciphertext make the stream 260 bytes long and the prefix 256.
        /// </summary>
        internal static CacheStream SerializeStartupInfo(StartupInfo info, string publicKey)
        {
            var result = new CacheStream(NetUtils.DataBuffers, 2);
            result.Skip(4);

            using (var tmp = new CacheStream(NetUtils.DataBuffers, 2))
            {
                info.Serialize(tmp);
                tmp.Position = 0;
                NetUtils.RSAEncrypt(publicKey, tmp, result);
            }

            int length = (int)(result.Length - 4);
            int pos = result.SuspendWrite(0);
            NetUtils.WriteInteger(result, length);
            result.ResumeWrite(pos);
            result.Position = 0;

            return result;
        }

        /// <summary>
        /// Mirror of SerializeStartupInfo. lengthData holds the 4-byte prefix already read; that
        /// many bytes are then read from the socket through FixedReadStream and RSA-decrypted.
        /// </summary>
        internal static StartupInfo DeserializeStartupInfo(Socket s, byte[] lengthData, string privateKey, Type clientInfoType)
        {
            int length = NetUtils.ReadInteger(lengthData, 0);

            StartupInfo info;
            using (var tmp = new CacheStream(NetUtils.DataBuffers, 4))
            {
                using (var fStream = new FixedReadStream(s, length))
                {
                    NetUtils.RSADecrypt(privateKey, fStream, tmp);
                }


                tmp.Position = 0;
                info = new StartupInfo();
                info.Deserialize(tmp, clientInfoType);
            }

            return info;
        }

        /// <summary>
        /// Decodes one message whose encrypted head is already in headData. Any failure decrypting
        /// or parsing the head becomes InvalidHeaderException, which DoReceiveAsync treats as
        /// fatal. A body of header.Length bytes is read straight from the socket, gunzipped, then
        /// AES-decrypted, the reverse of SerializeObject. A length of 0 gives a null result without
        /// touching the socket.
        /// </summary>
        internal static object DeserializeObject(Socket s, byte headCheck, byte[] headKey, byte[] bodyKey, byte[] headData, object info, out NetHeader header)
        {
            byte[] headBuffer;
            try
            {
                headBuffer = NetUtils.AesDecrypt(headKey, headData, 0, headData.Length);

                header = new NetHeader();
                header.Deserialize(headBuffer, headCheck);
            }
            catch (Exception err)
            {
                throw new InvalidHeaderException("指令头无效：" + err.Message, err);
            }

            object result = null;
            if (header.Length > 0)
            {
                using (var fStream = new FixedReadStream(s, header.Length))
                using (var gStream = new GZipStream(fStream, CompressionMode.Decompress))
                using (var stream = NetUtils.GetAESDecryptStream(bodyKey, gStream))
                {
                    // info chooses the reader. An INetSerializable is filled in place and
                    // returned. An INetBodyCreator supplies a reader for each header, with
                    // NetUtils.ReadObject used when it returns null. Any other type throws, and
                    // null info uses ReadObject.
                    if (info != null)
                    {
                        var serializeInfo = info as INetSerializable;
                        if (serializeInfo == null)
                        {
                            var cr = info as INetBodyCreator;
                            if (cr == null)
                            {
                                throw new ArgumentOutOfRangeException("info", string.Format("参数“info”（{0}）的类型必须为：INetSerializable或INetBodyCreator", info.GetType().FullName));
                            }

                            serializeInfo = cr.CreateReader(header);
                        }

                        if (serializeInfo != null)
                        {
                            serializeInfo.Deserialize(stream);
                            result = serializeInfo;
                        }
                        else
                        {
                            result = NetUtils.ReadObject(stream);
                        }
                    }
                    else
                    {
                        result = NetUtils.ReadObject(stream);
                    }
                }
            }

            return result;
        }

        internal object DeserializeObject(Socket s, byte[] headData, object info, out NetHeader header)
        {
            return DeserializeObject(s, headCheck, headKey, bodyKey, headData, info, out header);
        }

        /// <summary>
        /// Builds one wire message: EncryptSize bytes of AES-encrypted header followed by the body.
        /// With a body, space for the header is skipped first. The body is then serialized into a
        /// temporary stream and written through AES into GZip into bodyStream, and the header fills
        /// the gap afterwards.
        /// </summary>
        internal static CacheStream SerializeObject(byte headCheck, byte[] headKey, byte[] bodyKey, int id, short command, object body)
        {
            var header = new NetHeader();
            header.Id = id;
            header.Command = command;

            CacheStream bodyStream;
            if (body == null)
            {
                bodyStream = new CacheStream(NetUtils.HeadBuffers, 1);
                header.Length = 0;
            }
            else
            {
                bodyStream = new CacheStream(NetUtils.DataBuffers, 8);

                bodyStream.Skip(NetHeader.EncryptSize);//记录指令头位置

                // GZip is told to leave bodyStream open so it survives the using block. The block
                // disposes tmpStream, then the AES stream, then GZip, which flushes the last
                // encrypted and compressed bytes into bodyStream.
                using (var gStream = new GZipStream(bodyStream, CompressionMode.Compress, true))
                using (var stream = NetUtils.GetAESEncryptStream(bodyKey, gStream))
                using (var tmpStream = new CacheStream(NetUtils.DataBuffers, 8))
                {
                    var serializeInfo = body as INetSerializable;
                    if (serializeInfo != null)
                    {
                        serializeInfo.Serialize(tmpStream);
                    }
                    else
                    {
                        NetUtils.WriteObject(tmpStream, body);
                    }
                    tmpStream.Fill(stream);
                }

                // This is measured after the using block so the flushed bytes are counted. For
                // example, a bodyStream of EncryptSize + 4096 bytes gives a Length of 4096.
                header.Length = (int)(bodyStream.Length) - NetHeader.EncryptSize;
            }

            var buffer = NetUtils.HeadBuffers.GetBuffer();
            header.Serialize(buffer, headCheck);
            // Only the first HeaderSize bytes of the pooled buffer are encrypted, and only
            // EncryptSize bytes of the result are written below.
            var data = NetUtils.AesEncrypt(headKey, buffer, 0, NetHeader.HeaderSize);
            NetUtils.HeadBuffers.ReturnBuffer(buffer);

            // Writes the encrypted header at offset 0, either over the skipped gap or into the
            // empty stream, then rewinds for the sender.
            int position = bodyStream.SuspendWrite(0);
            bodyStream.Write(data, 0, NetHeader.EncryptSize);
            bodyStream.ResumeWrite(position);

            bodyStream.Position = 0;

            return bodyStream;
        }

        internal CacheStream SerializeObject(int id, short command, object body)
        {
            return SerializeObject(headCheck, headKey, bodyKey, id, command, body);
        }
    }
}
