/*
 * Runs a TCP listener that takes each accepted socket through an asynchronous handshake and keeps
 * the resulting connections in an id-keyed table. An accepted socket is first sent the public key,
 * then a 4-byte head and the startup info are read. A connect request creates a new
 * NetServerConnection, while a reconnect request is checked against an existing connection's id
 * and check value and answered before the socket is handed over. A periodic timer closes
 * connections whose check reports them invalid, and incoming calls are routed by service name to
 * this server or to a registered NetService.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace FenlaTra.Net
{
    //服务器
    public class NetServer : NetServiceBase
    {
        /// <summary>
        /// The status values are distinct bits, so several can be held in one int and tested
        /// together, as in STS_Stopping | STS_Stopped.
        /// </summary>
        private const int STS_Starting = 1;
        private const int STS_Started = 2;
        private const int STS_Stopping = 4;
        private const int STS_Stopped = 8;

        /// <summary>
        /// Used as both the first delay and the repeat interval of the timeout scan, in
        /// milliseconds.
        /// </summary>
        private const int CT_CheckConnTimerTicks = 5000;

        //绑定的端口
        private int port;

        //RSA密码库(私钥、公钥)
        private string privateKey;
        private string publicKey;

        /// <summary>
        /// Bit set of the STS_ flags; it is read and changed only by passing it by reference to
        /// NetUtils.CheckInclude.
        /// </summary>
        private int status;

        //用来接受连接的Socket
        private Socket listenSocket;

        //异步接受连接的函数
        private AsyncCallback acceptCallback;
        //异步发送公钥的函数
        private AsyncCallback sendKeyCallback;
        //异步处理初始化的函数
        private AsyncCallback startupCallback;
        //异步响应重新连接的函数
        private AsyncCallback sendReconnectCallback;
        
        //检查连接是否超时的计时器
        private Timer checkConnTimer;

        //保存连接及其对应的编号
        private Dictionary<long, NetServerConnection> connList = new Dictionary<long, NetServerConnection>();

        //连接列表的读写锁
        private ReaderWriterLock connLock = new ReaderWriterLock();

        //已添加的服务
        private Dictionary<string, NetServiceBase> dicServices = new Dictionary<string, NetServiceBase>();

        /// <summary>
        /// Backing delegate for ConnectionChanged; AddConnection and RemoveConnection invoke it
        /// after releasing the connection lock.
        /// </summary>
        ConnectionChangedHandler connChanged;

        //生成验证码的随机数类
        RandomNumberGenerator connCheckRand = RandomNumberGenerator.Create();

        /// <summary>
        /// A null or empty key makes the server generate its own key pair. The four callbacks are
        /// created once here and reused for every asynchronous step of every socket.
        /// </summary>
        public NetServer(int port, string privateKey)
        {
            this.port = port;
            this.privateKey = privateKey;
            if (String.IsNullOrEmpty(this.privateKey))
            {
                NetUtils.RSACreate(out this.privateKey, out publicKey);
            }

            acceptCallback = NetAsyncWork.Create(DoAcceptAsync);
            sendKeyCallback = NetAsyncWork.Create(DoSendKeyAsync);
            startupCallback = NetAsyncWork.Create(DoStartupAsync);
            sendReconnectCallback = NetAsyncWork.Create(DoSendReconnectAsync);
        }

        /// <summary>
        /// Passes zero for both the added and removed flags, so the status is only tested, never
        /// changed.
        /// </summary>
        protected bool CheckStatus(int inclusiveCheck, int exclusiveCheck)
        {
            return NetUtils.CheckInclude(ref status, 0, 0, inclusiveCheck, exclusiveCheck);
        }

        protected bool CheckIncludeStatus(int added, int removed, int inclusiveCheck, int exclusiveCheck)
        {
            return NetUtils.CheckInclude(ref status, added, removed, inclusiveCheck, exclusiveCheck);
        }

        //获取连接ID对应的连接对象
        private NetServerConnection GetConnection(long connId)
        {
            NetServerConnection conn;
            connLock.AcquireReaderLock(NetUtils.CT_LockTimeout);
            try
            {
                connList.TryGetValue(connId, out conn);
            }
            finally
            {
                connLock.ReleaseReaderLock();
            }
            return conn;
        }

        private void CheckConnTimerStarted()
        {
            Timer newTimer;
            if (checkConnTimer == null)
            {
                // The Timer(callback) constructor leaves the timer dormant, so a timer that loses
                // the race below never fires before it is released.
                newTimer = new Timer(CheckConnCallback);
                // CompareExchange lets only one timer be installed when two callers race; the
                // winner starts its schedule and the loser releases its own timer.
                if (Interlocked.CompareExchange(ref checkConnTimer, newTimer, null) == null)
                {
                    newTimer.Change(CT_CheckConnTimerTicks, CT_CheckConnTimerTicks);
                }
                else
                {
                    NetUtils.ReleaseObject(newTimer);
                }
            }
        }
        /// <summary>
        /// The scan holds the reader lock only while collecting expired connections; the
        /// connections are closed after the lock is released, so Close runs without it.
        /// </summary>
        private void CheckConnCallback(Object state)
        {
            int tick = Environment.TickCount;
            List<NetServerConnection> connListFailed = null;

            //记录所有检查不成功的连接
            connLock.AcquireReaderLock(NetUtils.CT_LockTimeout);
            try
            {
                foreach (KeyValuePair<long, NetServerConnection> pair in connList)
                {
                    if (pair.Value.CheckInvalid(tick))
                    {
                        if (connListFailed == null)
                        {
                            connListFailed = new List<NetServerConnection>();
                        }
                        connListFailed.Add(pair.Value);
                    }
                }
            }
            finally
            {
                connLock.ReleaseReaderLock();
            }

            //检查并关闭不成功连接
            if (connListFailed != null)
            {
                foreach (NetServerConnection conn in connListFailed) 
                {
                    conn.ClosedReason = ConnectionClosedReason.AccessTimeout;
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Each accepted socket is sent the serialized public key, and the finally block re-arms
        /// accepting whether or not this particular socket succeeded.
        /// </summary>
        private void DoAcceptAsync(IAsyncResult asyncResult)
        {
            Socket acceptSocket = (Socket)asyncResult.AsyncState, clientSocket = null;
            try
            {
                //接受连接
                clientSocket = acceptSocket.EndAccept(asyncResult);

                // A socket accepted while the server is not started is released at once and never
                // sent the key.
                if (!IsStarted)
                {
                    NetUtils.ReleaseObject(clientSocket);
                    return;
                }

                //准备公钥
                CacheStream cache = new CacheStream(NetUtils.DataBuffers, 4);
                
                KeyInfo key = KeyInfo.Create(publicKey);
                key.Serialize(cache);
                
                //发送连接确认和公钥
                cache.Position = 0;
                clientSocket.BeginSend(cache.CreateArraySegments(), SocketFlags.None, sendKeyCallback, new object[] { clientSocket, cache });

            }
            catch (Exception e)
            {
                NetUtils.ReleaseObject(clientSocket);
                // The error is logged only when the check excluding STS_Stopping and STS_Stopped
                // passes; the socket is released either way.
                if (CheckStatus(0, STS_Stopping | STS_Stopped))
                {
                    NetUtils.LogError(e);
                }
            }
            finally
            {
                if (CheckStatus(0, STS_Stopping | STS_Stopped))
                {
                    // Accepting continues only on the socket that is still the current listener;
                    // once Stop has set listenSocket to null, or Start has replaced it, the old
                    // socket is released instead.
                    if (Object.ReferenceEquals(acceptSocket, listenSocket))
                    {
                        acceptSocket.BeginAccept(acceptCallback, acceptSocket);
                    }
                    else
                    {
                        NetUtils.ReleaseObject(acceptSocket);
                    }
                }
            }
        }
        
        /// <summary>
        /// The key buffer is disposed as soon as the send completes, then exactly 4 bytes, the head
        /// of the client's startup message, are requested.
        /// </summary>
        private void DoSendKeyAsync(IAsyncResult asyncResult)
        {
            object[] argus = (object[])asyncResult.AsyncState;
            Socket clientSocket = (Socket)argus[0];
            ((CacheStream)argus[1]).Dispose();
            
            try
            {
                //此次发送完成
                clientSocket.EndSend(asyncResult);

                //开始接收初始化信息
                byte[] buf = new byte[4];
                clientSocket.BeginReceive(buf, 0, 4, SocketFlags.None, startupCallback, new object[] { clientSocket, buf });
            }
            catch (Exception e)
            {
                NetUtils.LogError(e);

                //关闭此Socket
                NetUtils.ReleaseObject(clientSocket);
            }
        }
        
        private void DoStartupAsync(IAsyncResult asyncResult)
        {
            object[] argus = (object[])asyncResult.AsyncState;
            Socket recvSocket = (Socket)argus[0]; 
            byte[] head = (byte[])argus[1];

            // Tracks ownership of the socket: it becomes true once the socket is given to a new
            // connection or to the reconnect reply. Otherwise finally releases it, so a short
            // head, an unknown version or any exception all close the socket.
            bool hasSocket = false;
            try
            {
                //结束此次接收(4字节)
                int recv = recvSocket.EndReceive(asyncResult);
                if (recv == 4)
                {
                    //解析初始化信息
                    StartupInfo si = NetConnection.DeserializeStartupInfo(recvSocket, head, privateKey, this.ClientInfoType);
                    //常规连接
                    if (si.Version == StartupInfo.VER_Connect || si.Version == StartupInfo.VER_ConnectWithClientInfo)
                    {
                        long connId = NetUtils.NewRefId();
                        
                        //产生验证码
                        byte[] flagBytes = new byte[8];
                        connCheckRand.GetBytes(flagBytes);
                        // Masking the sign bit keeps the check value non-negative; for example,
                        // bytes that read as -5 (0xFFFFFFFFFFFFFFFB) become 0x7FFFFFFFFFFFFFFB.
                        long checkFlag = BitConverter.ToInt64(flagBytes, 0) & 0x7FFFFFFFFFFFFFFF;
                        NetServerConnection conn = new NetServerConnection(this, recvSocket, connId, checkFlag);

                        //启动
                        conn.Startup(si);

                        hasSocket = true;
                    }
                    //重新连接
                    else if (si.Version == StartupInfo.VER_Reconnect)
                    {
                        // A reconnect is accepted only when the id is still in the table and the
                        // connection accepts the presented id and check value; otherwise conn
                        // becomes null and a failure result is sent.
                        NetServerConnection conn = GetConnection(si.ConnId);
                        if (conn != null)
                        {
                            if (!conn.CheckFlag(si.ConnId, si.ConnCheck))
                            {
                                conn = null;
                            }
                        }

                        StartupResult rtn;

                        if (conn == null)
                        {
                            rtn = StartupResult.CreateReconnectFails("重连接失败，连线标识（Id:" + si.ConnId + ", Flag:" + si.ConnCheck + "）对应的连线。");
                        }
                        else
                        {
                            rtn = StartupResult.CreateReconnectSuccess();
                        }

                        // The reply is serialized with the head check and keys the client supplied
                        // in its own startup info.
                        CacheStream cache = NetConnection.SerializeObject(si.HeadCheck, si.HeadKey, si.BodyKey, 0, 0, rtn);
                        recvSocket.BeginSend(cache.CreateArraySegments(), SocketFlags.None, sendReconnectCallback, new object[] { recvSocket, conn, cache });
                        hasSocket = true;
                    }
                }

            }
            catch (Exception e)
            {
                NetUtils.LogError(e);
            }
            finally
            {
                if (!hasSocket)
                {
                    NetUtils.ReleaseObject(recvSocket);
                }
            }
        }

        /// <summary>
        /// After the reply is sent, a successful reconnect hands the socket to the existing
        /// connection; after a failed reconnect, or on any error, the socket is released here.
        /// </summary>
        private void DoSendReconnectAsync(IAsyncResult asyncResult)
        {
            object[] argus = (object[])asyncResult.AsyncState;
            Socket socket = (Socket)argus[0];
            NetServerConnection conn = (NetServerConnection)argus[1];
            CacheStream cache = (CacheStream)argus[2];

            bool attached = false;
            try
            {
                cache.Dispose();
                socket.EndSend(asyncResult);

                if (conn != null)
                {
                    conn.ReconnectSuccess(socket);
                    attached = true;
                }
            }
            catch (Exception e)
            {
                NetUtils.LogError(e);
            }
            finally
            {
                if (!attached)
                {
                    NetUtils.ReleaseObject(socket);
                }
            }
        }

        internal string PrivateKey
        {
            get { return privateKey; }
        }

        //调用指定连接上的服务的方法
        internal object InvokeMethod(NetServerConnection conn, String service, String method, object[] argus, out bool ignoreSendResult)
        {
            // An empty service name targets the server itself, which is how its own NetMethod
            // members such as DoCloseConnection are reached; an unknown name throws.
            NetServiceBase serviceObj;
            if (String.IsNullOrEmpty(service))
            {
                serviceObj = this;
            }
            else
            {
                if (!dicServices.TryGetValue(service, out serviceObj))
                {
                    throw new Exception("找不到服务：" + service);
                }
            }
            
            return serviceObj.InnerInvoke(conn, method, argus, out ignoreSendResult);
        }

        internal void AddConnection(long connId, NetServerConnection conn)
        {
            // Dictionary.Add throws if the id is already present, and the Connected event is
            // raised only after the writer lock is released.
            connLock.AcquireWriterLock(NetUtils.CT_LockTimeout);
            try
            {
                connList.Add(connId, conn);
            }
            finally
            {
                connLock.ReleaseWriterLock();
            }

            if (connChanged != null)
            {
                connChanged(ConnectionOperate.Connected, conn);
            }
        }

        internal void RemoveConnection(long connId, NetServerConnection conn)
        {
            connLock.AcquireWriterLock(NetUtils.CT_LockTimeout);
            try
            {
                NetServerConnection currConn;
                // The entry is removed only if the id still maps to this same instance, so a
                // different connection stored under that id is left in place; the Closed event is
                // raised in either case.
                if (connList.TryGetValue(connId, out currConn) && Object.ReferenceEquals(currConn, conn))
                {
                    connList.Remove(connId);
                }
            }
            finally
            {
                connLock.ReleaseWriterLock();
            }

            if (connChanged != null)
            {
                connChanged(ConnectionOperate.Closed, conn);
            }
        }

        /// <summary>
        /// The connection parameter is filled in by the argument binding in NetMethodAttribute, so
        /// a client calls this with no arguments, and no result is sent back.
        /// </summary>
        [NetMethod(IgnoreSendResult = true)]
        internal void DoCloseConnection(NetServerConnection conn)
        {
            conn.ClosedReason = ConnectionClosedReason.ClientClosed;
            conn.Close();
        }

        /// <summary>
        /// 定义连接接入信息的类型。
        /// </summary>
        protected virtual Type ClientInfoType
        {
            // Null here; the value is passed to DeserializeStartupInfo for every startup message,
            // so a subclass can return a type for the client info.
            get { return null; }
        }
        protected virtual void OnStarted()
        {
        }
        protected virtual void OnStopped()
        {
        }

        public event ConnectionChangedHandler ConnectionChanged
        {
            add { connChanged += value; }
            remove { connChanged -= value; }
        }

        //端口
        public int Port
        {
            get
            {
                return port;
            }
        }
        public bool IsStarted
        {
            get
            {
                return CheckStatus(STS_Started, STS_Stopping | STS_Stopped);
            }
        }
        
        //启动
        public void Start()
        {
            // Adds STS_Starting, using STS_Starting | STS_Started as the exclusive check; if the
            // check fails, Start returns without doing anything.
            if (CheckIncludeStatus(STS_Starting, 0, 0, STS_Starting | STS_Started))
            {
                try
                {
                    IPEndPoint point = new IPEndPoint(IPAddress.Any, port);
                    listenSocket = new Socket(point.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    listenSocket.Bind(point);
                    // Allows a backlog of 1024 pending connections; this first BeginAccept starts
                    // the chain that DoAcceptAsync keeps re-arming.
                    listenSocket.Listen(1024);
                    listenSocket.BeginAccept(acceptCallback, listenSocket);

                    CheckConnTimerStarted();

                    OnStarted();

                    // Starting is swapped for Started only after the listener, the timer and
                    // OnStarted have all succeeded.
                    CheckIncludeStatus(STS_Started, STS_Starting, 0, 0);
                }
                catch
                {
                    // On any failure the listener and timer are released, Starting is removed and
                    // the exception is rethrown to the caller.
                    Socket oldListener = listenSocket;
                    listenSocket = null;
                    NetUtils.ReleaseObject(oldListener);

                    Timer oldTimer = checkConnTimer;
                    checkConnTimer = null;
                    NetUtils.ReleaseObject(oldTimer);

                    CheckIncludeStatus(0, STS_Starting, 0, 0);
                    throw;
                }
            }
        }

        public void Stop()
        {
            // Requires STS_Started in the inclusive check. The listener is closed first so that no
            // new sockets are accepted, then the connections are copied and the table is cleared
            // under the writer lock. They are closed outside the lock with reason ServerStopped.
            if (CheckIncludeStatus(STS_Stopping, 0, STS_Started, STS_Stopping | STS_Stopped))
            {
                try
                {
                    //停止监听
                    Socket oldListener = listenSocket;
                    listenSocket = null;
                    NetUtils.ReleaseObject(oldListener);

                    //关闭所有连接
                    List<NetServerConnection> conns = new List<NetServerConnection>();
                    connLock.AcquireWriterLock(NetUtils.CT_LockTimeout);
                    try
                    {
                        foreach (KeyValuePair<long, NetServerConnection> pair in connList) 
                        {
                            conns.Add(pair.Value);
                        }
                        connList.Clear();
                    }
                    finally
                    {
                        connLock.ReleaseWriterLock();
                    }

                    foreach(NetServerConnection conn in conns)
                    {
                        conn.ClosedReason = ConnectionClosedReason.ServerStopped;
                        conn.Close();
                    }

                    //停止检查连接
                    NetUtils.ReleaseObject(checkConnTimer);
                    checkConnTimer = null;

                    OnStopped();
                }
                catch (Exception e)
                {
                    NetUtils.LogError(e);
                }
                finally
                {
                    // Stopped is set and Stopping removed even when a step above failed, because
                    // errors in Stop are only logged.
                    CheckIncludeStatus(STS_Stopped, STS_Stopping, 0, 0);
                }
                
            }
        }

        public void AddService(NetService service)
        {
            // Services can be added only while the server is not started; a service whose name is
            // already registered replaces the earlier one.
            if (IsStarted) throw new Exception("服务已启动，无法添加新的服务。");

            String serviceName = service.ServiceName;
            if (String.IsNullOrEmpty(serviceName)) throw new ArgumentOutOfRangeException("service", "服务的名称不能为空。");
            
            dicServices[serviceName] = service;
        }

        //根据连接ID查询连接
        public NetServerConnection QueryConnectionById(long connId)
        {
            NetServerConnection conn;
            connLock.AcquireReaderLock(NetUtils.CT_LockTimeout);
            try
            {
                connList.TryGetValue(connId, out conn);
            }
            finally
            {
                connLock.ReleaseReaderLock();
            }
            return conn;
        }

        public void QueryConnections(List<NetServerConnection> list, CheckValueCallback<NetServerConnection> checkCallback, Object state)
        {
            // A null list adds nothing, and a null callback accepts every connection; the callback
            // runs while the reader lock is held.
            if (list != null)
            {
                connLock.AcquireReaderLock(NetUtils.CT_LockTimeout);
                try
                {
                    foreach (KeyValuePair<long, NetServerConnection> pair in connList)
                    {
                        if (checkCallback == null || checkCallback(pair.Value, state))
                        {
                            list.Add(pair.Value);
                        }
                    }
                }
                finally
                {
                    connLock.ReleaseReaderLock();
                }
            }
        }

        public IList<NetServerConnection> QueryConnections(CheckValueCallback<NetServerConnection> checkCallback, Object state)
        {
            // Returns a new list filled by the overload above, empty when no connection matches.
            List<NetServerConnection> list = new List<NetServerConnection>();
            QueryConnections(list, checkCallback, state);
            return list;
        }
    }
}
