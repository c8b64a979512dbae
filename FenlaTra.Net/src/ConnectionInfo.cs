/*
 * Builds and parses the handshake payloads exchanged when a client connects. KeyInfo tells the
 * client which public key to use. StartupInfo carries the client's head check byte, head key and
 * body key, followed by either reconnect identifiers or JSON client details. StartupResult carries
 * the server's answer. Each type chooses the fields that follow from its leading type or Version
 * value, and Serialize and Deserialize handle the same fields in the same order, so a change on
 * one side must be made on the other too. NetClientInfo is the JSON-serialized device description
 * carried in a connect-with-info handshake.
 */
#pragma warning disable 1591
using System;
using System.IO;
using System.Net.Sockets;
using Newtonsoft.Json;

namespace FenlaTra.Net
{
    /// <summary>
    /// 客户端连接时携带的信息
    /// </summary>
    class KeyInfo : INetSerializable
    {
        /// <summary>
        /// Type values on the wire: TYPE_TempKey is followed by a public key string and
        /// TYPE_LocalKey by nothing; for TYPE_LocalKey the client uses the key given to its own
        /// constructor.
        /// </summary>
        public const Int16 TYPE_TempKey = 0x01;
        public const Int16 TYPE_LocalKey = 0x02;

        public Int16 Type { get; private set; }
        public String PublicKey { get; private set; }

        /// <summary>
        /// A null or empty publicKey gives TYPE_LocalKey with PublicKey left null; any other value
        /// gives TYPE_TempKey carrying that key.
        /// </summary>
        public static KeyInfo Create(String publicKey)
        {
            var info = new KeyInfo();
            if (String.IsNullOrEmpty(publicKey))
            {
                info.Type = TYPE_LocalKey;
            }
            else
            {
                info.Type = TYPE_TempKey;
                info.PublicKey = publicKey;
            }
            return info;
        }

        /// <summary>
        /// 合并一同读取的稍长的信息，以减少读取次数。
        /// </summary>
        /// <param name="typeData">读取的用于识别类型的版本号</param>
        /// <param name="stream">剩下的读取到的数据，加上网络流</param>
        public void Deserialize(Byte[] typeData, Stream stream)
        {
            // The two type bytes have already been taken off the socket, so only the key string,
            // when present, is read from stream.
            this.Type = NetUtils.ReadShort(typeData, 0);
            // Any type other than TYPE_TempKey, unknown values included, reads nothing further.
            if (this.Type == TYPE_TempKey)
            {
                this.PublicKey = NetUtils.ReadString(stream);
            }
        }

        /// <summary>
        /// 从流中直接读取
        /// </summary>
        /// <param name="stream">数据流</param>
        public void Deserialize(Stream stream)
        {
            this.Type = NetUtils.ReadShort(stream);
            if (this.Type == TYPE_TempKey)
            {
                this.PublicKey = NetUtils.ReadString(stream);
            }
        }

        /// <summary>
        /// Writes the type and, only for TYPE_TempKey, the key string, in the order both
        /// Deserialize overloads expect.
        /// </summary>
        public void Serialize(CacheStream stream)
        {
            NetUtils.WriteShort(stream, this.Type);
            if (this.Type == TYPE_TempKey)
            {
                NetUtils.WriteString(stream, this.PublicKey);
            }
        }
    }

    /// <summary>
    /// 启动握手和重连的参数信息
    /// </summary>
    class StartupInfo : INetSerializable
    {
        // --------- 数据格式 -----------
        // 指令
        // 当指令为CMD_Conn类型时：
        // 1        : Byte  : Version - 版本 - V1 = 1
        // 1        : Byte  : HeadCheck - 头部验证方式
        // 2        : Short : HeadKeyLen - 头部校验算法的密钥长度
        // HeadKeyLen : Byte[] : HeadKey - 头部校验算法的密钥
        // 2        : Short : BodyKeyLen - 内容校验算法的密钥长度
        // BodyKeyLen : Byte[] : BodyKey - 内容校验算法的密钥
        //
        // 当指令为CMD_ReConn类型时：
        // 1        : Byte  : Version - 版本 - V1 = 1
        // 1        : Byte  : HeadCheck - 头部验证方式
        // 2        : Short : HeadKeyLen - 头部校验算法的密钥长度
        // HeadKeyLen : Byte[] : HeadKey - 头部校验算法的密钥
        // 2        : Short : BodyKeyLen - 内容校验算法的密钥长度
        // BodyKeyLen : Byte[] : BodyKey - 内容校验算法的密钥
        // 8        : Long : ConnId
        // 8        : Long : ConnCheck
        //
        // 当指令为CMD_ConnWithClientInfo类型时：
        // 1        : Byte  : Version - 版本 - V1 = 1
        // 1        : Byte  : HeadCheck - 头部验证方式
        // 2        : Short : HeadKeyLen - 头部校验算法的密钥长度
        // HeadKeyLen : Byte[] : HeadKey - 头部校验算法的密钥
        // 2        : Short : BodyKeyLen - 内容校验算法的密钥长度
        // BodyKeyLen : Byte[] : BodyKey - 内容校验算法的密钥
        // 2        : Short : ClientInfoLen - 客户端发送的连接信息长度
        // ClientInfoLen : Byte[] : ClientInfo - 客户端发送的连接信息

        public const Byte VER_Connect = 0x01;
        /// <summary>
        /// Version also selects the layout: 0x01 is a plain connect, 0x02 a reconnect with ConnId
        /// and ConnCheck, and 0x03 a connect followed by client info.
        /// </summary>
        public const Byte VER_Reconnect = 0x02;
        public const Byte VER_ConnectWithClientInfo = 0x03;

        public Byte Version { get; private set; }
        public Byte HeadCheck { get; private set; }
        public Byte[] HeadKey { get; private set; }
        public Byte[] BodyKey { get; private set; }
        public Int64 ConnId { get; private set; }
        public Int64 ConnCheck { get; private set; }
        /// <summary>
        /// ClientInfo is set only for VER_ConnectWithClientInfo; ConnId and ConnCheck carry meaning
        /// only for VER_Reconnect.
        /// </summary>
        public NetClientInfo ClientInfo { get; private set; }

        /// <summary>
        /// 创建一个连线信息
        /// </summary>
        /// <param name="headCheck">头部校验算法（目前为0x01-CRC校验）</param>
        /// <param name="headKey">头部校验使用的密钥</param>
        /// <param name="bodyKey">内容校验使用的密钥</param>
        /// <returns></returns>
        public static StartupInfo CreateConnectInfo(Byte headCheck, Byte[] headKey, Byte[] bodyKey, NetClientInfo clientInfo)
        {
            // A null clientInfo picks VER_Connect, so nothing follows the keys. Otherwise
            // VER_ConnectWithClientInfo is used and the object's JSON is appended.
            return new StartupInfo()
            {
                Version = clientInfo == null ? VER_Connect : VER_ConnectWithClientInfo,
                HeadCheck = headCheck,
                HeadKey = headKey,
                BodyKey = bodyKey,
                ClientInfo = clientInfo
            };
        }

        /// <summary>
        /// 创建一个重连信息
        /// </summary>
        /// <param name="headCheck">头部校验算法（目前为0x01-CRC校验）</param>
        /// <param name="headKey">头部校验使用的密钥</param>
        /// <param name="bodyKey">内容校验使用的密钥</param>
        /// <param name="connId">重连线对象ID</param>
        /// <param name="connCheck">重连线对象校验ID</param>
        /// <returns></returns>
        public static StartupInfo CreateReconnectInfo(Byte headCheck, Byte[] headKey, Byte[] bodyKey, Int64 connId, Int64 connCheck)
        {
            // ClientInfo stays null because the reconnect layout has no slot for it; both keys and
            // both identifiers are written.
            return new StartupInfo()
            {
                Version = VER_Reconnect,
                HeadCheck = headCheck,
                HeadKey = headKey,
                BodyKey = bodyKey,
                ConnId = connId,
                ConnCheck = connCheck
            };
        }

        public void Deserialize(Stream stream)
        {
            // Passing null makes NetClientInfo.Load deserialize into NetClientInfo itself when
            // client info is present.
            this.Deserialize(stream, null);
        }

        /// <summary>
        /// infoType lets the receiver deserialize client info into a type derived from
        /// NetClientInfo.
        /// </summary>
        public void Deserialize(Stream stream, Type infoType)
        {
            this.Version = NetUtils.ReadByte(stream);
            // The version is checked before any further read, so an unknown value stops parsing
            // instead of misreading the bytes that follow.
            if (this.Version != VER_Connect && this.Version != VER_Reconnect && this.Version != VER_ConnectWithClientInfo)
            {
                throw new Exception(String.Format("当前初始化数据的版本“{0}”不合法。",
                    this.Version));
            }

            this.HeadCheck = NetUtils.ReadByte(stream);
            // Each key is a 16-bit length followed by that many bytes; a length of 0 gives an
            // empty array, and a negative length makes the array allocation throw.
            var len = NetUtils.ReadShort(stream);
            var key = new Byte[len];
            stream.Read(key, 0, len);
            this.HeadKey = key;

            len = NetUtils.ReadShort(stream);
            key = new Byte[len];
            stream.Read(key, 0, len);
            this.BodyKey = key;

            // Only the tail differs by version: two longs for a reconnect, a JSON string for
            // client info, and nothing for a plain connect.
            if (this.Version == VER_Reconnect)
            {
                this.ConnId = NetUtils.ReadLong(stream);
                this.ConnCheck = NetUtils.ReadLong(stream);
            }
            else if (this.Version == VER_ConnectWithClientInfo)
            {
                var str = NetUtils.ReadString(stream);
                this.ClientInfo = NetClientInfo.Load(str, infoType);
            }
        }

        public void Serialize(CacheStream stream)
        {
            // The same version check guards the writer, so a default instance, whose Version is 0,
            // throws instead of writing.
            if (this.Version != VER_Connect && this.Version != VER_Reconnect && this.Version != VER_ConnectWithClientInfo)
            {
                throw new Exception(String.Format("初始化信息的序列化错误：当前版本“{0}”不合法。",
                    this.Version));
            }
            NetUtils.WriteByte(stream, this.Version);
            NetUtils.WriteByte(stream, this.HeadCheck);

            // Lengths are written as Int16, so a key must stay below 32768 bytes for the cast to
            // keep its value; the 16-byte keys the client generates fit.
            var len = this.HeadKey.Length;
            NetUtils.WriteShort(stream, (Int16)len);
            stream.Write(this.HeadKey, 0, len);

            len = this.BodyKey.Length;
            NetUtils.WriteShort(stream, (Int16)len);
            stream.Write(this.BodyKey, 0, len);

            if (this.Version == VER_Reconnect)
            {
                NetUtils.WriteLong(stream, this.ConnId);
                NetUtils.WriteLong(stream, this.ConnCheck);
            }
            else if (this.Version == VER_ConnectWithClientInfo)
            {
                // Client info is sent as a length-prefixed string produced by
                // NetClientInfo.ToString, and Deserialize turns it back into an object through
                // NetClientInfo.Load.
                NetUtils.WriteString(stream, this.ClientInfo.ToString());
            }
        }
    }

    public class NetClientInfo
    {
        /// <summary>
        /// The JSON property name is DId rather than DeviceId, so JSON produced or read by either
        /// peer must use that key.
        /// </summary>
        [JsonProperty("DId")]
        public String DeviceId { get; set; }

        /// <summary>
        /// ToString is the wire form. Json.NET serializes the runtime type, so a derived type also
        /// writes its extra public properties.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// A null infoType falls back to NetClientInfo. A type that does not derive from
        /// NetClientInfo makes the cast throw InvalidCastException.
        /// </summary>
        public static NetClientInfo Load(String value, Type infoType)
        {
            if (infoType == null)
            {
                infoType = typeof(NetClientInfo);
            }
            return (NetClientInfo)JsonConvert.DeserializeObject(value, infoType);
        }
    }

    /// <summary>
    /// 启动握手和重连的结果信息
    /// </summary>
    class StartupResult : INetSerializable
    {
        // --------- 数据格式 -----------
        // 指令
        // 当指令为RES_Inited类型时：
        // 1        : Byte  : Version - 版本 - VER_Connect = 1
        // 8        : Long  : RemoteConnId 
        // 8        : Long  : RemoteConnCheck 
        //
        // 当指令为RES_Success类型时：
        // 1        : Byte  : Version - 版本 - VER_Success = 2
        //
        // 当指令为RES_Fails类型时：
        // 1        : Byte  : Version - 版本 - VER_Fails = 3
        // 2        : Short : ErrorMsgLen - 错误消息内容的长度
        // ErrorMsgLen - Byte[]: ErrorMsg - 错误消息内容，一般为异常消息

        public const Byte CONN_Flag = 0x01;
        /// <summary>
        /// Result kinds: CONN_Flag returns the server's ConnId and ConnCheck for a new connection,
        /// RECONN_Success carries nothing, and RECONN_Fails carries an error message string.
        /// </summary>
        public const Byte RECONN_Success = 0x02;
        public const Byte RECONN_Fails = 0x03;

        public Byte Version { get; private set; }
        public Int64 ConnId { get; private set; }
        public Int64 ConnCheck { get; private set; }
        public String ErrorMessage { get; private set; }

        /// <summary>
        /// 创建一个服务器连接的结果信息
        /// </summary>
        public static StartupResult CreateConnectResult(Int64 connId, Int64 connCheck)
        {
            // The client stores these identifiers after a first connect and sends them back in
            // every reconnect StartupInfo.
            return new StartupResult()
            {
                Version = CONN_Flag,
                ConnId = connId,
                ConnCheck = connCheck
            };
        }

        /// <summary>
        /// 创建一个重连线的允许返回
        /// </summary>
        public static StartupResult CreateReconnectSuccess()
        {
            return new StartupResult()
            {
                Version = RECONN_Success
            };
        }

        /// <summary>
        /// 创建一个重连线的拒绝返回
        /// </summary>
        /// <param name="errorMsg">拒绝的原因</param>
        public static StartupResult CreateReconnectFails(String errorMsg)
        {
            return new StartupResult()
            {
                Version = RECONN_Fails,
                ErrorMessage = errorMsg
            };
        }

        public void Deserialize(Stream stream)
        {
            this.Version = NetUtils.ReadByte(stream);
            // Unknown versions throw before anything else is read.
            if (this.Version != CONN_Flag && this.Version != RECONN_Success && this.Version != RECONN_Fails)
            {
                throw new Exception(String.Format("当前初始化结果的版本“{0}”不合法。",
                    this.Version));
            }

            if (this.Version == CONN_Flag)
            {
                this.ConnId = NetUtils.ReadLong(stream);
                this.ConnCheck = NetUtils.ReadLong(stream);
            }
            else if (this.Version == RECONN_Fails)
            {
                this.ErrorMessage = NetUtils.ReadString(stream);
            }
        }

        /// <summary>
        /// Writes the two longs only for CONN_Flag and the message only for RECONN_Fails, matching
        /// what Deserialize reads for each version.
        /// </summary>
        public void Serialize(CacheStream stream)
        {
            NetUtils.WriteByte(stream, this.Version);
            if (this.Version == CONN_Flag)
            {
                NetUtils.WriteLong(stream, this.ConnId);
                NetUtils.WriteLong(stream, this.ConnCheck);
            }
            else if (this.Version == RECONN_Fails)
            {
                NetUtils.WriteString(stream, this.ErrorMessage);
            }
        }
    }
}
