/*
 * Runs the server side of one accepted socket. Startup installs the keys from StartupInfo and
 * sends the connect result straight on the socket. When that send completes, the connection
 * registers with the server, becomes connected and starts receiving. Each received command goes
 * through server.InvokeMethod and its result or error is queued back, heartbeats are answered at
 * the head of the queue, and every queued send reports to SendFinishedCallback for logging.
 * ReconnectSuccess swaps in a new socket and resumes both directions, and a case-insensitive
 * property bag is kept under a reader-writer lock.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace FenlaTra.Net
{
    public class NetServerConnection : NetConnection
    {
        private string CmdLogHead;
        /// <summary>
        /// Idle limit in milliseconds (5 minutes) used by CheckInvalid.
        /// </summary>
        private int CT_InvalidTimeout = 5 * 60 * 1000;

        private NetServer server;
        private long connId;
        /// <summary>
        /// Paired with connId: CheckFlag requires both to match, and both go to the peer in the
        /// connect result.
        /// </summary>
        private long connCheck;

        private Dictionary<string, object> dicProperties;
        private ReaderWriterLock propertiesLock = new ReaderWriterLock();
        private ConnectionClosedReason closedReason;

        private NetCommandCreator cmdReceiver = new NetCommandCreator();
        /// <summary>
        /// One callback instance, built once in the constructor, shared by every InnerSendResult
        /// send.
        /// </summary>
        private NetAsyncCallback sendCallback;

        private NetClientInfo clientInfo;

        internal NetServerConnection(NetServer server, Socket s, long connId, long connCheck)
        {
            this.server = server;
            this.Socket = s;
            this.connId = connId;
            this.connCheck = connCheck;

            CmdLogHead = string.Format("【ServerConn:{0}】", this.connId);

            sendCallback = NetAsyncWork.Create(SendFinishedCallback);
        }

        /// <summary>
        /// 记录运行信息
        /// </summary>
        private void LogInfo(string template, params object[] argus)
        {
            if (NetUtils.HasLogger)
            {
                NetUtils.LogInfo(CmdLogHead + template, argus);
            }
        }

        /// <summary>
        /// Serializes with the current keys and queues the message. The state array (id, command,
        /// result) is what SendFinishedCallback unpacks.
        /// </summary>
        private void InnerSendResult(int id, short command, object result, bool sendFirst)
        {
            var stream = SerializeObject(id, command, result);
            InnerSendAsync(id, stream, sendFirst, sendCallback, new object[] { id, command, result });
        }

        /// <summary>
        /// Runs once the connect result has been sent, and the order matters. The connection is
        /// added to the server, then STS_Connected is set, which StartReceiving lists as required,
        /// and only then does receiving begin. On failure the error is only logged and none of
        /// these steps happen.
        /// </summary>
        private void DoSendStartupResultAsync(IAsyncResult asyncResult)
        {
            Socket s = (Socket)asyncResult.AsyncState;
            try
            {
                s.EndSend(asyncResult);

                RefreshLastAccess();

                server.AddConnection(connId, this);

                LogInfo("创建连线成功！");

                CheckIncludeStatus(STS_Connected, 0, 0, 0);
                StartReceiving();
            }
            catch (Exception err)
            {
                NetUtils.LogError(err);
            }
        }

        /// <summary>
        /// Used only for logging. On failure, result is the Exception from DoFails and argus[2] is
        /// the body that was queued. Commands not listed here are ignored.
        /// </summary>
        private void SendFinishedCallback(NetConnection conn, bool success, object result, object state)
        {
            object[] argus = (object[])state;
            short cmd = (short)argus[1];

            if (cmd == NetHeader.RES_IntervalResponse)
            {
                if (success)
                {
                    LogInfo("成功发送心跳包响应[{0}]。", argus[0]);
                }
                else
                {
                    Exception err = (Exception)result;
                    LogInfo("发送心跳包响应异常[{0}]：{1}-{2}", argus[0], err.GetType().Name, err.Message);
                }
            }
            else if (cmd == NetHeader.RES_Success)
            {
                if (success)
                {
                    LogInfo("成功发送结果[{0}]：{1}。", argus[0], result);
                }
                else
                {
                    Exception err = (Exception)result;
                    LogInfo("发送结果异常[{0}]：{1}。异常信息：{2}-{3}", argus[0], argus[2], err.GetType().Name, err.Message);
                }
            }
            else if (cmd == NetHeader.RES_Fails)
            {
                if (success)
                {
                    LogInfo("成功发送失败结果[{0}]：{1}。", argus[0], result);
                }
                else
                {
                    Exception oldErr = argus[2] as Exception;
                    Exception err = (Exception)result;
                    LogInfo("发送失败结果异常[{0}]：{1}-{2}。异常信息：{3}-{4}", argus[0], oldErr != null ? oldErr.GetType().Name : string.Empty, oldErr != null ? oldErr.Message : argus[2], err.GetType().Name, err.Message);
                }
            }
            else if (cmd == NetHeader.RES_Message)
            {
                var msg = (NetMessage)argus[2];
                if (success)
                {
                    LogInfo("成功发送消息[{0}]：{1}", msg.Tag, msg.Message);
                }
                else
                {
                    Exception err = (Exception)result;
                    LogInfo("发送消息失败[{0}]：{1}。异常信息：{2}-{3}", msg.Tag, msg.Message, err.GetType().Name, err.Message);
                }
            }
        }

        internal void Startup(StartupInfo info)
        {
            // The keys must be set before the SerializeObject call below, which reads them.
            // CheckStartSend requires STS_Connected, which is added only once this send completes,
            // so the result is sent with BeginSend directly.
            this.HeadCheck = info.HeadCheck;
            this.HeadKey = info.HeadKey;
            this.BodyKey = info.BodyKey;

            // A null ClientInfo keeps any earlier value.
            if (info.ClientInfo != null)
            {
                clientInfo = info.ClientInfo;
            }

            Socket s = this.Socket;
            var data = SerializeObject(0, NetHeader.RES_Inited, StartupResult.CreateConnectResult(connId, connCheck));
            s.BeginSend(data.CreateArraySegments(), SocketFlags.None, NetAsyncWork.Create(DoSendStartupResultAsync, data), s);
        }

        internal bool CheckFlag(long connId, long connCheck)
        {
            return this.connId == connId && this.connCheck == connCheck;
        }

        /// <summary>
        /// If the STS_Closed exclusion check passes, the new socket replaces the old one and
        /// STS_Disconnect and STS_Reconnecting are cleared. Items requeued by failed sends are then
        /// restarted before receiving resumes. Otherwise the new socket is released.
        /// </summary>
        internal void ReconnectSuccess(Socket s)
        {
            if (CheckStatus(0, STS_Closed))
            {
                this.Socket = s;

                CheckIncludeStatus(0, STS_Disconnect | STS_Reconnecting, 0, 0);

                LogInfo("重连线成功！");
                FinishReconnect(true, null);

                StartSending();
                StartReceiving();
            }
            else
            {
                NetUtils.ReleaseObject(s);
            }
        }

        /// <summary>
        /// Integer subtraction is unchecked by default, so elapsed time stays correct across a
        /// TickCount wrap. For example, lastAccess 1000 and curTicks 301001 give 300001, just over
        /// the limit.
        /// </summary>
        internal bool CheckInvalid(int curTicks)
        {
            return curTicks - this.LastAccess > CT_InvalidTimeout;
        }


        protected override void OnClose()
        {
            // Closes the socket, then calls server.RemoveConnection with connId and this.
            this.Socket.Close();
            server.RemoveConnection(connId, this);
        }

        protected override object GetBodyReceiver()
        {
            // The same NetCommandCreator instance is passed as info to DeserializeObject for every
            // message.
            return cmdReceiver;
        }

        /// <summary>
        /// A command gets a reply unless InvokeMethod reports resultByNetwork. A NetCommand result
        /// runs the method. An Exception result, from a body that failed to deserialize, is wrapped
        /// in NetErrorResult. Anything else is answered as RES_Fails with a null body.
        /// </summary>
        protected override void OnDataReceived(NetHeader header, bool isDeserializeSuccess, object result)
        {
            if (header.Command == NetHeader.CMD_Command)
            {
                short resultCmd = NetHeader.RES_Fails;
                object resultObject = null;
                bool resultByNetwork = false;
                if (result is NetCommand)
                {
                    try
                    {
                        NetCommand cmd = (NetCommand)result;

                        LogInfo("接收到指令[{0}]：{1}.{2}。参数：{3}", header.Id, cmd.Service, cmd.Method, cmd.Argument);

                        resultObject = server.InvokeMethod(
                            this,
                            cmd.Service, cmd.Method, cmd.Argument,
                            out resultByNetwork);
                        resultCmd = NetHeader.RES_Success;
                    }
                    catch (Exception err)
                    {
                        // If resultByNetwork was set before the throw, the error is only logged
                        // and the check below sends nothing.
                        if (resultByNetwork)
                        {
                            NetUtils.LogError(err);
                        }
                        else
                        {
                            resultObject = NetErrorResult.Create(NetUtils.GetRedirectException(err));
                        }
                    }
                }
                else if (result is Exception)
                {
                    Exception err = result as Exception;

                    LogInfo("接收指令异常[{0}]：{1}.{2}。", header.Id, err.GetType().Name, err.Message);

                    NetUtils.GetRedirectException(err);
                    
                    resultObject = NetErrorResult.Create(err);
                }

                if (!resultByNetwork)
                {
                    InnerSendResult(header.Id, resultCmd, resultObject, false);
                }
            }
            else if (header.Command == NetHeader.CMD_Interval)
            {
                LogInfo("接收到心跳包[{0}]。", header.Id);

                // Heartbeat replies go to the head of the queue (sendFirst), so they are not held
                // behind queued results.
                InnerSendResult(header.Id, NetHeader.RES_IntervalResponse, null, true);
            }
        }

        /// <summary>
        /// Disconnect calls this after releasing the socket. Doing nothing here leaves the
        /// connection disconnected, with its queue kept, until ReconnectSuccess supplies a socket.
        /// </summary>
        protected override void Reconnect()
        {
        }


        public ConnectionClosedReason ClosedReason
        {
            get { return closedReason; }
            internal set { closedReason = value; }
        }

        public long ConnId
        {
            get { return connId; }
        }


        public NetClientInfo ClientInfo
        {
            get { return clientInfo; }
        }

        /// <summary>
        /// Returns null both for a missing key and before any property was set. AcquireReaderLock
        /// throws if the lock is not granted within NetUtils.CT_LockTimeout.
        /// </summary>
        public object GetPropertyValue(string key)
        {
            object result = null;
            propertiesLock.AcquireReaderLock(NetUtils.CT_LockTimeout);
            try
            {
                if (dicProperties != null)
                {
                    dicProperties.TryGetValue(key, out result);
                }
            }
            finally
            {
                propertiesLock.ReleaseReaderLock();
            }

            return result;
        }

        /// <summary>
        /// A null value removes the key, and setting the same reference again changes nothing. A
        /// replaced or removed value is passed to NetUtils.ReleaseObject after the lock is
        /// released. For example, setting "user" to X and then "USER" to Y releases X, since keys
        /// ignore case.
        /// </summary>
        public void SetPropertyValue(string key, object value)
        {
            object oldValue = null;
            propertiesLock.AcquireWriterLock(NetUtils.CT_LockTimeout);
            try
            {
                if (value != null)
                {
                    bool update = true;
                    if (dicProperties == null)
                    {
                        dicProperties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    }
                    else if (dicProperties.TryGetValue(key, out oldValue))
                    {
                        if (oldValue == value)
                        {
                            oldValue = null;
                            update = false;
                        }
                    }

                    if (update)
                    {
                        dicProperties[key] = value;
                    }
                }
                else
                {
                    if (dicProperties != null && dicProperties.TryGetValue(key, out oldValue))
                    {
                        dicProperties.Remove(key);
                    }
                }
            }
            finally
            {
                propertiesLock.ReleaseWriterLock();
            }

            if (oldValue != null)
            {
                NetUtils.ReleaseObject(oldValue);
            }
        }


        /// <summary>
        /// Sends an unsolicited message with id 0, queued behind anything already waiting.
        /// </summary>
        public void SendMessage(string tag, object message)
        {
            var msg = new NetMessage();
            msg.Tag = tag;
            msg.Message = message;

            InnerSendResult(0, NetHeader.RES_Message, msg, false);
        }

    }
}
