/*
 * Runs the client side of a connection: it dials the server, performs a handshake, then sends
 * commands and matches replies to their callers. The handshake is a chain of socket callbacks:
 * connect, read the two-byte key type, send the StartupInfo serialized with the chosen public key,
 * then read the StartupResult. Each step passes its values on through NetAsyncState.Reset. Each
 * sent command gets an id, and its callback state waits in dicResults until OnDataReceived pops it
 * by the reply's id or a failed send pops it. A timer sends heartbeats on an idle connection,
 * disconnects when one goes unanswered and retries reconnecting while disconnected.
 */
#pragma warning disable 1591

using System;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace FenlaTra.Net
{
    /// <summary>
    /// 客户端主动连接的连线对象
    /// </summary>
    public class NetClientConnection : NetConnection
    {
        #region << 字段 `Sets` >>
        /// <summary>
        /// All timings are in milliseconds: the idle time before a heartbeat, the wait for its
        /// reply, the timer period, and the minimum gap between reconnect attempts.
        /// </summary>
        private const int CT_SendIntervalTimeout = 15000;
        private const int CT_WaitIntervalTimeout = 5000;
        private const int CT_TimerTicks = 5000;
        private const int CT_ReconnectTimeout = 5000;
        
        /// <summary>
        /// One shared generator supplies the random head check byte and the 16-byte head and body
        /// keys for each new connection.
        /// </summary>
        private static RandomNumberGenerator clientRand = new RNGCryptoServiceProvider();
        
        #endregion

        #region << 私有变量 `Private Variables` >>
        private String address;
        private Int32 port;
        private String publicKey;

        private NetAsyncCallback sendFinishedCallback;
        private NetAsyncCallback connectFinishedCallback;
        private NetAsyncCallback reconnectFinishedCallback;
        private NetAsyncCallback intervalReceivedCallback;

        /// <summary>
        /// Identifiers the server returns on the first connect; every reconnect StartupInfo sends
        /// them back.
        /// </summary>
        private Int64 serverConnId;
        private Int64 serverConnCheck;

        private String CmdLogHead = "【ClientConn:Command】";
        private Timer checkIntervalTimer;
        /// <summary>
        /// Command id counter. NewId increments before use, so the first id is 2.
        /// </summary>
        private Int32 idInc = 1;
        /// <summary>
        /// Tick of the outstanding heartbeat, or 0 when none is pending. A real tick count of 0 is
        /// stored as 1 to keep that meaning.
        /// </summary>
        private Int32 lastSendIntervalTicks = 0;
        /// <summary>
        /// Tick of the last reconnect attempt, 0 before the first one; stored the same way as
        /// lastSendIntervalTicks.
        /// </summary>
        private Int32 lastReconnectTicks = 0;
        /// <summary>
        /// Pending command states keyed by command id. Every access locks the dictionary itself
        /// because sends, replies and the timer callback may run on different threads.
        /// </summary>
        private Dictionary<Int32, NetAsyncState> dicResults = new Dictionary<Int32, NetAsyncState>();
        private NetResultCreator resultReceiver = new NetResultCreator();
        
        #endregion

        #region << 构造函数 `Constructors` >>
        public NetClientConnection(String address, Int32 port, String publicKey)
        {
            this.address = address;
            this.port = port;
            this.publicKey = publicKey;

            // Each Do* handler is wrapped once here and the same callback is reused for every send
            // and handshake.
            this.sendFinishedCallback = NetAsyncWork.Create(this.DoProcessSendFinishedAsync);
            this.reconnectFinishedCallback = NetAsyncWork.Create(this.DoProcessReconnectFinishedAsync);
            this.connectFinishedCallback = NetAsyncWork.Create(this.DoProcessConnectFinishedAsync);
            this.intervalReceivedCallback = NetAsyncWork.Create(this.DoIntervalReceivedAsync);
        }
        #endregion

        #region << 内部方法 `Inner Methods` >>
        private void LogInfo(String template, params Object[] argus)
        {
            if (NetUtils.HasLogger)
            {
                NetUtils.LogInfo(this.CmdLogHead + template, argus);
            }
        }

        private void CheckIntervalTimerStarted()
        {
            // The null test only skips work quickly; the compare-exchange below decides which
            // caller installs the timer.
            if (this.checkIntervalTimer == null && this.CheckStatus(ConnectStatus.ESTABLISHED, ConnectStatus.Closed))
            {
                var newTimer = new Timer(this.CheckIntervalCallback);
                // Only the caller that swaps null for its own timer starts it. A caller that loses
                // the race releases the timer it created, so racing calls leave one timer
                // installed.
                if (Interlocked.CompareExchange(ref this.checkIntervalTimer, newTimer, null) == null)
                {
                    // The first tick comes after CT_WaitIntervalTimeout, then one every
                    // CT_TimerTicks.
                    newTimer.Change(CT_WaitIntervalTimeout, CT_TimerTicks);
                }
                else
                {
                    NetUtils.ReleaseObject(newTimer);
                }
            }
        }

        private void CheckIntervalCallback(Object state)
        {
            var nowTicks = Environment.TickCount;
            // While disconnected, a reconnect is tried on the first tick and then only when more
            // than CT_ReconnectTimeout has passed since the last try.
            if (this.CheckStatus(ConnectStatus.DISCONNECTED, ConnectStatus.Closed))
            {
                // 正在重连线的时候得周期性尝试重连线！
                if (this.lastReconnectTicks == 0 || nowTicks - this.lastReconnectTicks > CT_ReconnectTimeout)
                {
                    this.Reconnect();
                    this.lastReconnectTicks = nowTicks == 0 ? 1 : nowTicks;
                }
            }
            else if (nowTicks - this.LastAccess > NetClientConnection.CT_SendIntervalTimeout)
            {
                // 如果最近15秒都没有发送过消息，则检查网络。
                if (this.lastSendIntervalTicks == 0)
                {
                    // Example: with LastAccess at 100000 and the tick at 116000, the idle gap of
                    // 16000 exceeds CT_SendIntervalTimeout, so a heartbeat goes out. The tick is
                    // recorded before sending, so a later tick can time the heartbeat out even if
                    // the send never completes.
                    var cmdId = this.NewId();
                    this.lastSendIntervalTicks = nowTicks == 0 ? 1 : nowTicks;

                    var stream = this.SerializeObject(cmdId, NetHeader.CMD_Interval, null);
                    // The heartbeat is registered like a normal command, so either the
                    // RES_IntervalResponse reply or a failed send reaches DoIntervalReceivedAsync
                    // through the pending table.
                    var cmdState = new NetAsyncState(this, null, this.intervalReceivedCallback, this.lastSendIntervalTicks);
                    this.PushResult(cmdId, cmdState);

                    this.InnerSendAsync(cmdId, stream, this.sendFinishedCallback, new Object[] { cmdId, NetHeader.CMD_Interval });
                }
                else if (nowTicks - this.lastSendIntervalTicks > NetClientConnection.CT_WaitIntervalTimeout)
                {
                    // Example: a heartbeat sent at 116000 with no reply. The tick at 121000 gives
                    // a gap of exactly 5000, which is not above CT_WaitIntervalTimeout, so the
                    // disconnect happens on a later tick such as 126000. Clearing the field lets a
                    // later heartbeat start fresh.
                    this.Disconnect();
                    this.lastSendIntervalTicks = 0;
                }
            }
        }
        private void DoIntervalReceivedAsync(NetConnection conn, Boolean success, Object result, Object state)
        {
            // Only a successful reply clears the pending heartbeat. On failure the tick stays set,
            // so the timeout branch later disconnects.
            if (success)
            {
                this.lastSendIntervalTicks = 0;
            }
        }

        private Int32 NewId()
        {
            // Ids stay positive: once an increment passes 0x7FFF0000, the counter is reset to 1
            // and incremented again. For example, an increment returning 0x7FFF0001 swaps the
            // counter to 1, and the method returns 2.
            var id = Interlocked.Increment(ref this.idInc);
            if (id > 0x7FFF0000)
            {
                Int32 old;
                do
                {
                    // If another thread has already reset the counter below the limit, the loop
                    // stops without resetting again. The compare-exchange retries when the counter
                    // changed between the read and the swap.
                    old = this.idInc;

                    if (old < 0x7FFF0000)
                    {
                        break;
                    }
                } while (Interlocked.CompareExchange(ref this.idInc, 1, old) != old);

                id = Interlocked.Increment(ref this.idInc);
            }
            return id;
        }

        private NetAsyncState PopResult(Int32 id)
        {
            NetAsyncState result;
            lock (this.dicResults)
            {
                // A missing id leaves result null, and callers check for null before using it.
                if (this.dicResults.TryGetValue(id, out result))
                {
                    this.dicResults.Remove(id);
                }
            }
            return result;
        }

        private void PushResult(Int32 id, NetAsyncState value)
        {
            lock (this.dicResults)
            {
                // Dictionary.Add throws ArgumentException if the id is still pending.
                this.dicResults.Add(id, value);
            }
        }

        /// <summary>
        /// Returns false without opening a socket or calling callback when CheckIncludeStatus
        /// returns false; Connect uses the return value to decide whether to wait.
        /// </summary>
        private Boolean InnerConnectAsync(Boolean isReconnect, NetAsyncCallback callback, Object state)
        {
            Boolean ok;
            if (isReconnect)
            {
                // 重连线
                ok = this.CheckIncludeStatus(ConnectStatus.RECONNECTING, ConnectStatus.Empty, ConnectStatus.DISCONNECTED, ConnectStatus.Closed);
            }
            else
            {
                // 新连线
                ok = this.CheckIncludeStatus(ConnectStatus.CONNECTING, ConnectStatus.Empty, ConnectStatus.Empty, ConnectStatus.CONNECTING | ConnectStatus.ESTABLISHED);
            }

            if (ok)
            {
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                var asyncState = new NetAsyncState(this, socket, callback, state);
                try
                {
                    // isReconnect is the first value carried in the state, and every later step
                    // reads it back.
                    socket.BeginConnect(this.address, this.port, NetAsyncWork.Create(this.DoConnectAsync),
                        asyncState.Reset(isReconnect));
                }
                catch (Exception e)
                {
                    NetUtils.LogError(e, "连接“{0}:{1}”异常。", this.address, this.port);
                    // On each failure path of the handshake, CheckIncludeStatus is called with the
                    // CONNECTING or RECONNECTING flag as its second argument before the callback
                    // is failed.
                    this.CheckIncludeStatus(ConnectStatus.Empty, isReconnect ? ConnectStatus.RECONNECTING : ConnectStatus.CONNECTING, ConnectStatus.Empty, ConnectStatus.Empty);
                    asyncState.DoFails(e);
                }
            }
            return ok;
        }

        private void DoConnectAsync(IAsyncResult asyncResult)
        {
            /*
             * 0, isReconnect : Boolean
             */
            var asyncState = (NetAsyncState)asyncResult.AsyncState;
            var socket = asyncState.Socket;
            var isReconnect = asyncState.GetValue<Boolean>(0);

            try
            {
                socket.EndConnect(asyncResult);

                // The server opens with the two type bytes of a KeyInfo. They are read into a
                // fresh array that travels on with the state.
                var keyTypeData = new Byte[2];
                socket.BeginReceive(keyTypeData, 0, 2, SocketFlags.None, NetAsyncWork.Create(this.DoReceiveKeyAsync),
                    asyncState.Reset(isReconnect, keyTypeData));
            }
            catch (Exception e)
            {
                NetUtils.LogError(e);
                NetUtils.ReleaseObject(socket);
                this.CheckIncludeStatus(ConnectStatus.Empty, isReconnect ? ConnectStatus.RECONNECTING : ConnectStatus.CONNECTING, ConnectStatus.Empty, ConnectStatus.Empty);
                asyncState.DoFails(e);
            }
        }

        private void DoReceiveKeyAsync(IAsyncResult asyncResult)
        {
            /*
             * 0, isReconnect : Boolean
             * 1, keyTypeData : Byte[]
             */
            var asyncState = (NetAsyncState)asyncResult.AsyncState;
            var socket = asyncState.Socket;
            var isReconnect = asyncState.GetValue<Boolean>(0);
            var keyTypeData = asyncState.GetValue<Byte[]>(1);

            Boolean ok = false;
            Exception err = null;
            try
            {
                // Exactly two bytes must arrive in this one receive; anything else throws, and the
                // finally block fails the attempt.
                if (socket.EndReceive(asyncResult) == 2)
                {
                    var keyInfo = new KeyInfo();
                    // A public key string after the type is read straight from the socket through
                    // FixedReadStream.
                    keyInfo.Deserialize(keyTypeData, new FixedReadStream(socket, -1));

                    String key;
                    // A key sent by the server takes priority; otherwise the key given to the
                    // constructor must be non-empty.
                    if (keyInfo.Type == KeyInfo.TYPE_TempKey)
                    {
                        key = keyInfo.PublicKey;
                    }
                    else
                    {
                        key = this.publicKey; // 使用传入的公钥加密
                        if (String.IsNullOrEmpty(key))
                        {
                            throw new Exception("服务器要求使用本地公钥加密，但是客户的公钥内容为空。");
                        }
                    }

                    StartupInfo startupInfo;
                    if (isReconnect)
                    {
                        // A reconnect reuses the keys and server identifiers stored by the first
                        // successful connect.
                        startupInfo = StartupInfo.CreateReconnectInfo(this.HeadCheck, this.HeadKey, this.BodyKey, this.serverConnId, this.serverConnCheck);
                    }
                    else
                    {
                        // A new connection draws one random head check byte and fresh 16-byte head
                        // and body keys. The connection adopts them only after the server answers
                        // with CONN_Flag.
                        var headCheckData = new Byte[1];
                        NetClientConnection.clientRand.GetBytes(headCheckData);
                        var headCheck = headCheckData[0];
                        var headKey = new Byte[16];
                        var bodyKey = new Byte[16];
                        NetClientConnection.clientRand.GetBytes(headKey);
                        NetClientConnection.clientRand.GetBytes(bodyKey);
                        startupInfo = StartupInfo.CreateConnectInfo(headCheck, headKey, bodyKey, this.ClientInfo);
                    }
                    var stream = NetConnection.SerializeStartupInfo(startupInfo, key);
                    // ok is set only after BeginSend returns, so an exception while serializing or
                    // starting the send still releases the socket in finally.
                    socket.BeginSend(stream.CreateArraySegments(), SocketFlags.None, NetAsyncWork.Create(this.DoSendStartupInfoAsync, stream),
                        asyncState.Reset(isReconnect, startupInfo));
                    ok = true;
                }
                else
                {
                    throw new Exception("接收的初始化指令长度不足");
                }
            }
            catch (Exception e)
            {
                NetUtils.LogError(e);
                err = e;
                ok = false;
            }
            finally
            {
                if (!ok)
                {
                    NetUtils.ReleaseObject(socket);
                    this.CheckIncludeStatus(ConnectStatus.Empty, isReconnect ? ConnectStatus.RECONNECTING : ConnectStatus.CONNECTING, ConnectStatus.Empty, ConnectStatus.Empty);
                    asyncState.DoFails(err);
                }
            }
        }

        private void DoSendStartupInfoAsync(IAsyncResult asyncResult)
        {
            /*
             * 0, isReconnect : Boolean
             * 1, info : StartupInfo
             */
            var asyncState = (NetAsyncState)asyncResult.AsyncState;
            var socket = asyncState.Socket;
            var isReconnect = asyncState.GetValue<Boolean>(0);
            var info = asyncState.GetValue<StartupInfo>(1);

            try
            {
                socket.EndSend(asyncResult);

                // The whole header is requested into a buffer taken from NetUtils.HeadBuffers, and
                // both the buffer and info travel on to the next step.
                var buffer = NetUtils.HeadBuffers.GetBuffer();
                socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None,
                    NetAsyncWork.Create(this.DoReceiveStartupResultAsync, NetUtils.HeadBuffers, buffer),
                    asyncState.Reset(isReconnect, info, buffer));
            }
            catch (Exception e)
            {
                NetUtils.LogError(e);
                NetUtils.ReleaseObject(socket);
                this.CheckIncludeStatus(ConnectStatus.Empty, isReconnect ? ConnectStatus.RECONNECTING : ConnectStatus.CONNECTING, ConnectStatus.Empty, ConnectStatus.Empty);
                asyncState.DoFails(e);
            }
        }

        private void DoReceiveStartupResultAsync(IAsyncResult asyncResult)
        {
            /*
             * 0, isReconnect : Boolean
             * 1, info : StartupInfo
             * 2, buffer : Byte[]
             */
            var asyncState = (NetAsyncState)asyncResult.AsyncState;
            var socket = asyncState.Socket;
            var isReconnect = asyncState.GetValue<Boolean>(0);
            var info = asyncState.GetValue<StartupInfo>(1);
            var buffer = asyncState.GetValue<Byte[]>(2);
            var ok = false;
            Exception error = null;
            try
            {
                var headSize = socket.EndReceive(asyncResult);
                // The header must arrive in one receive; a partial read throws rather than reading
                // again.
                if (headSize != buffer.Length)
                {
                    throw new Exception("接收到的初始化结果异常：结果头的长度为" + headSize);
                }

                var startupResult = new StartupResult();
                NetHeader header;
                // The body is read and checked with the keys just proposed in info, because on a
                // first connect the connection's own keys are not set yet.
                NetConnection.DeserializeObject(socket, info.HeadCheck, info.HeadKey, info.BodyKey, buffer, startupResult, out header);

                if (startupResult.Version == StartupResult.CONN_Flag)
                {
                    // The server accepted a new connection: the proposed keys, the server
                    // identifiers and the socket become the connection's own, and then receiving
                    // and the heartbeat timer start.
                    this.HeadCheck = info.HeadCheck;
                    this.HeadKey = info.HeadKey;
                    this.BodyKey = info.BodyKey;
                    this.serverConnId = startupResult.ConnId;
                    this.serverConnCheck = startupResult.ConnCheck;
                    this.Socket = socket;
                    this.CmdLogHead = String.Format("【ClientConn:{0}】", this.serverConnId);

                    this.CheckIncludeStatus(ConnectStatus.ESTABLISHED, ConnectStatus.CONNECTING, ConnectStatus.Empty, ConnectStatus.Empty);
                    this.StartReceiving();
                    this.CheckIntervalTimerStarted();
                    ok = true;
                }
                else if (startupResult.Version == StartupResult.RECONN_Success)
                {
                    // A successful reconnect swaps in the new socket and forgets any outstanding
                    // heartbeat, so the timer does not time out a heartbeat sent on the old
                    // socket.
                    this.Socket = socket;
                    this.lastSendIntervalTicks = 0;
                    if (this.CheckIncludeStatus(ConnectStatus.Empty, ConnectStatus.RECONNECTING | ConnectStatus.DISCONNECTED, ConnectStatus.Empty, ConnectStatus.Closed))
                    {
                        // Sending and receiving resume only if the status check passes; otherwise
                        // the attempt throws as a closed connection.
                        this.StartSending();
                        this.StartReceiving();
                        ok = true;
                    }
                    else
                    {
                        throw new Exception("重连线失败：连线已关闭！");
                    }
                }
                else if (startupResult.Version == StartupResult.RECONN_Fails)
                {
                    // A refused reconnect closes the connection and stops the timer, so no further
                    // reconnect attempts run, then throws to reach the failure path.
                    this.CheckIncludeStatus(ConnectStatus.Closed, ConnectStatus.Empty, ConnectStatus.Empty, ConnectStatus.Empty);
                    if (this.checkIntervalTimer != null)
                    {
                        var oldTimer = this.checkIntervalTimer;
                        this.checkIntervalTimer = null;
                        NetUtils.ReleaseObject(oldTimer);
                    }
                    throw new Exception("重连线出现异常：" + startupResult.ErrorMessage);
                }
                else
                {
                    throw new Exception("接收到错误的初始化版本：" + startupResult.Version);
                }
            }
            catch (Exception e)
            {
                NetUtils.LogError(e);
                error = e;
            }
            finally
            {
                // finally makes the status update and calls exactly one of DoSuccess or DoFails,
                // depending on whether the try block completed.
                if (ok)
                {
                    if (isReconnect)
                    {
                        this.CheckIncludeStatus(ConnectStatus.Empty, ConnectStatus.RECONNECTING | ConnectStatus.DISCONNECTED, ConnectStatus.Empty, ConnectStatus.Empty);
                    }
                    else
                    {
                        this.CheckIncludeStatus(ConnectStatus.ESTABLISHED, ConnectStatus.CONNECTING, ConnectStatus.Empty, ConnectStatus.Empty);
                    }
                    asyncState.DoSuccess(null);
                }
                else
                {
                    // On failure the new socket is released and the CONNECTING or RECONNECTING
                    // flag is passed back through CheckIncludeStatus before the error is reported.
                    NetUtils.ReleaseObject(socket);
                    if (isReconnect)
                    {
                        this.CheckIncludeStatus(ConnectStatus.Empty, ConnectStatus.RECONNECTING, ConnectStatus.Empty, ConnectStatus.Empty);
                    }
                    else
                    {
                        this.CheckIncludeStatus(ConnectStatus.Empty, ConnectStatus.CONNECTING, ConnectStatus.Empty, ConnectStatus.Empty);
                    }
                    asyncState.DoFails(error);
                }
            }
        }

        private void LogCommand(Boolean success, Object result, Object[] data)
        {
            // data holds the command id and the command type, then for ordinary commands the
            // service, method and arguments. Heartbeat and close entries log only the first two.
            var cmd = (Int16)data[1];
            if (cmd == NetHeader.CMD_Close)
            {
                if (success)
                {
                    this.LogInfo("发送关闭连线成功[{0}]。", data[0]);
                }
                else
                {
                    var ex = (Exception)result;
                    this.LogInfo("发送关闭连线失败[{0}]。错误信息:{1}-{2}", data[0], ex.GetType().Name, ex.Message);
                }
            }
            else if (cmd == NetHeader.CMD_Interval)
            {
                if (success)
                {
                    this.LogInfo("发送心跳包成功[{0}]。", data[0]);
                }
                else
                {
                    var ex = (Exception)result;
                    this.LogInfo("发送心跳包失败[{0}]。错误信息:{1}-{2}", data[0], ex.GetType().Name, ex.Message);
                }
            }
            else
            {
                if (success)
                {
                    this.LogInfo("发送指令成功[{0}]:{1}.{2}。参数: {3}",
                        data[0], data[2], data[3], data[4]);
                }
                else
                {
                    var ex = (Exception)result;
                    this.LogInfo("发送指令失败[{0}]:{1}.{2}。参数: {3}。错误信息:{4}-{5}",
                        data[0], data[2], data[3], data[4], ex.GetType().Name, ex.Message);
                }
            }
        }

        private void DoProcessSendFinishedAsync(NetConnection conn, Boolean success, Object result, Object state)
        {
            /*
             * 0, cmdInfo : Obejct[]{ cmdId, cmdType }
             */
            var cmdInfo = (Object[])state;
            this.LogCommand(success, result, cmdInfo);
            // A close command closes the socket once the send ends, whether or not the send
            // succeeded.
            if ((Int16)cmdInfo[1] == NetHeader.CMD_Close)
            {
                // 关闭连线
                this.Socket.Close();
            }
            else if (!success)
            {
                // 处理触发结果处理
                var cmdId = (Int32)cmdInfo[0];
                // A failed send pops and fails the pending state so its caller gets the error.
                // After a successful send the state stays pending for OnDataReceived.
                var cmdState = this.PopResult(cmdId);
                if (cmdState != null)
                {
                    cmdState.DoFails((Exception)result);
                }
            }
        }

        private void DoProcessReconnectFinishedAsync(NetConnection conn, Boolean success, Object result, Object state)
        {
            if (success)
            {
                this.LogInfo("重连线成功。");
            }
            else
            {
                var ex = (Exception)result;
                this.LogInfo("重连线失败。错误信息：{0}-{1}", ex.GetType().Name, ex.Message);
            }

            // The outcome is logged first and then passed to FinishReconnect along with any
            // exception.
            this.FinishReconnect(success, result as Exception);
        }

        private void DoProcessConnectFinishedAsync(NetConnection conn, Boolean success, Object result, Object state)
        {
            if (success)
            {
                this.LogInfo("创建连线成功。");
            }
            else
            {
                var ex = (Exception)result;
                this.LogInfo("创建连线失败。错误信息：{0}-{1}", ex.GetType().Name, ex.Message);
            }

            // state is the { callback, state } pair built by ConnectAsync; the user callback may
            // be null.
            var infos = (Object[])state;
            var userCallback = (NetAsyncCallback)infos[0];
            if (userCallback != null)
            {
                userCallback(conn, success, result, infos[1]);
            }
        }
        #endregion

        #region << 重写方法 `Overridden Methods` >>
        protected override object GetBodyReceiver()
        {
            // Replies are parsed with NetResultCreator, which provides body readers only for
            // messages and error results.
            return this.resultReceiver;
        }

        protected override void OnDataReceived(NetHeader header, Boolean isDeserializeSuccess, Object result)
        {
            switch (header.Command)
            {
                case NetHeader.RES_Success:
                case NetHeader.RES_Fails:
                case NetHeader.RES_IntervalResponse:
                    // Replies are matched to their command by header.Id; when no entry exists, the
                    // reply is only logged.
                    var cmdState = this.PopResult(header.Id);

                    var str = header.Command == NetHeader.RES_IntervalResponse ? "心跳包响应" : (header.Command == NetHeader.RES_Success ? "结果" : "异常结果");
                    var noCallback = cmdState == null ? "。异常：结果处理函数丢失。" : String.Empty;
                    this.LogInfo("接收{0}[{1}]：{2}{3}", str, header.Id, result, noCallback);
                    if (cmdState != null)
                    {
                        // Only a parsed RES_Success or heartbeat reply succeeds; a RES_Fails body
                        // or a parse failure fails the command.
                        if (isDeserializeSuccess && (header.Command == NetHeader.RES_Success || header.Command == NetHeader.RES_IntervalResponse))
                        {
                            cmdState.DoSuccess(result);
                        }
                        else
                        {
                            // An exception from parsing passes through, a NetErrorResult becomes a
                            // RemoteErrorException, and anything else fails with null.
                            var exResult = (result as Exception) ?? ((result as NetErrorResult) == null ? null : new RemoteErrorException((NetErrorResult)result));
                            cmdState.DoFails(exResult);
                        }
                    }
                    break;
                case NetHeader.RES_Message:
                    if (isDeserializeSuccess)
                    {
                        var message = (NetMessage)result;
                        this.LogInfo("接收消息：{0}，内容：{1}", message.Tag, message.Message);
                        // Messages go to the handler registered for their tag; with no handler, or
                        // when the body failed to parse, the message goes no further.
                        var handler = NetUtils.GetMessageProcedure(message.Tag);
                        if (handler != null)
                        {
                            handler(this, message.Tag, message.Message);
                        }
                    }
                    break;
            }
        }

        protected override void Reconnect()
        {
            // A reconnect starts only when CheckIncludeStatus allows it, and its result arrives
            // through reconnectFinishedCallback.
            if (this.CheckIncludeStatus(ConnectStatus.RECONNECTING, ConnectStatus.Empty, ConnectStatus.DISCONNECTED, ConnectStatus.RECONNECTING | ConnectStatus.Closed))
            {
                this.InnerConnectAsync(true, this.reconnectFinishedCallback, null);
            }
        }
        #endregion

        #region << 属性 `Properties` >>
        public NetClientInfo ClientInfo { get; set; }
        public Boolean IsConnected
        {
            get
            {
                // Requires both the status check and the socket's own Connected flag.
                return this.CheckStatus(ConnectStatus.ESTABLISHED, ConnectStatus.DISCONNECTED | ConnectStatus.Closed) && this.Socket.Connected;
            }
        }
        #endregion

        #region << 公有方法 `Public Methods` >>
        public Boolean ConnectAsync(NetAsyncCallback callback, Object state)
        {
            // The user callback and its state are bundled so DoProcessConnectFinishedAsync can
            // forward the result after logging it.
            return this.InnerConnectAsync(false, this.connectFinishedCallback, new Object[] { callback, state });
        }

        public void Connect()
        {
            this.Connect(-1);
        }

        public void Connect(Int32 millisecondTimeout)
        {
            var waitState = new NetWaitState();

            // Waits only when a connect was started. If ConnectAsync returns false, the method
            // returns at once without an error.
            if (this.ConnectAsync(waitState.FinishCallback, null))
            {
                waitState.WaitResult(millisecondTimeout);
            }
        }

        public void InvokeAsync(String service, String method, Object[] argus, NetAsyncCallback callback, Object state)
        {
            var cmd = new NetCommand();
            cmd.Service = service;
            cmd.Method = method;
            cmd.Argument = argus;

            var cmdId = this.NewId();
            // The command is serialized and registered under its id before the send starts, so
            // even a very fast reply or send failure finds its pending state.
            var stream = this.SerializeObject(cmdId, NetHeader.CMD_Command, cmd);
            var cmdState = new NetAsyncState(this, null, callback, state);
            this.PushResult(cmdId, cmdState);

            this.InnerSendAsync(cmdId, stream, this.sendFinishedCallback, new Object[] { cmdId, NetHeader.CMD_Command, service, method, argus });
        }

        public Object Invoke(String service, String method, params Object[] argus)
        {
            var waitState = new NetWaitState();
            this.InvokeAsync(service, method, argus, waitState.FinishCallback, null);
            // Blocks until the reply or the failure arrives, with no time limit.
            return waitState.WaitResult();
        }
        #endregion

        protected override void OnClose()
        {
            // The heartbeat timer is stopped, as on a refused reconnect, so nothing is sent after
            // close.
            if (this.checkIntervalTimer != null)
            {
                var oldTimer = this.checkIntervalTimer;
                this.checkIntervalTimer = null;
                NetUtils.ReleaseObject(oldTimer);
            }

            // The close request travels as an ordinary CMD_Command header calling
            // DoCloseConnection. The callback state marks it CMD_Close, so
            // DoProcessSendFinishedAsync closes the socket after the send.
            var cmd = new NetCommand();
            cmd.Service = null;
            cmd.Method = "DoCloseConnection";
            cmd.Argument = null;

            // No pending state is registered for the close request, so nothing waits for a reply
            // to it.
            var cmdId = this.NewId();
            var stream = this.SerializeObject(cmdId, NetHeader.CMD_Command, cmd);

            this.InnerSendAsync(cmdId, stream, this.sendFinishedCallback, new Object[] { cmdId, NetHeader.CMD_Close, null, "DoCloseConnection", null });
        }
    }
}
