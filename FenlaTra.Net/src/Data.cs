/*
 * Encodes the fixed message header and the bodies that follow it on an established connection.
 * NetHeader packs length, version, command and id into a buffer guarded by an XOR check byte. The
 * creators choose which body type to read for a header's Command and return null when they have no
 * reader for it. NetCommand carries a service call, NetMessage a tagged push message and
 * NetErrorResult a remote exception, and each writes and reads its fields in one fixed order.
 */
#pragma warning disable 1591
using System;
using System.IO;

namespace FenlaTra.Net
{
    public class NetHeader
    {
        // -------- 数据格式 ---------
        // 4    : 剩下数据长度
        // 2    : 版本
        // 2    : 指令类型
        // 4    : 指令编号
        // 1    : 验证位
        // 16   : 头部长度合计
        //
        // 指令
        // 1    : 用于表示是Commamnd类的数据交互指令
        //
        // 回应
        // 0    : 用于表示初始化结果
        // 1    : 用于表示调用结果
        // 2    : 用于表示失败的调用结果
        public const Int32 HeaderSize = 4 + 2 + 2 + 4 + 4;
        public const Int32 EncryptSize = 32;

        /// <summary>
        /// The CMD_ and RES_ sets reuse values (CMD_Command and RES_Success are both 0x01), so a
        /// Command only means something against the set for its direction: NetCommandCreator tests
        /// CMD_ values and NetResultCreator tests RES_ values.
        /// </summary>
        public const Int16 CMD_Command = 0x01;
        public const Int16 CMD_Interval = 0x03;
        public const Int16 CMD_MsgResponse = 0x04;
        public const Int16 CMD_Reconnect = 0x05;
        public const Int16 CMD_Close = 0x06;
        public const Int16 RES_Inited = 0x00;
        public const Int16 RES_Success = 0x01;
        public const Int16 RES_Fails = 0x02;
        public const Int16 RES_IntervalResponse = 0x03;
        public const Int16 RES_Message = 0x04;

        private const Int16 V1 = 0x01;

        /// <summary>
        /// Length is written and read as-is; Serialize does not compute it from any body.
        /// </summary>
        public Int32 Length;
        public Int16 Command;
        public Int32 Id;

        /// <summary>
        /// Buffer layout: Length at offset 0, version 0x01 at 4, Command at 6, Id at 8, and the
        /// check byte at HeaderSize - 4, which is offset 12. The buffer must reach at least that
        /// offset.
        /// </summary>
        public void Serialize(Byte[] buffer, Byte check)
        {
            // Length
            NetUtils.WriteInteger(buffer, 0, this.Length);

            NetUtils.WriteShort(buffer, 4, V1);

            NetUtils.WriteShort(buffer, 6, this.Command);
            NetUtils.WriteInteger(buffer, 8, this.Id);

            // The check byte is the XOR of bytes 0 to 11 combined with check. For example, if
            // those bytes XOR to 0x05 and check is 0x21, offset 12 holds 0x24.
            var cs = 0x00;
            for (var i = 0; i < HeaderSize - 4; i++)
            {
                cs = cs ^ buffer[i];
            }
            buffer[HeaderSize - 4] = (Byte)(cs ^ check);
        }

        public void Deserialize(Byte[] buffer, Byte check)
        {
            // Length
            this.Length = NetUtils.ReadInteger(buffer, 0);

            // Fields are assigned before they are validated, so after an exception this instance
            // still holds the rejected values.
            var version = NetUtils.ReadShort(buffer, 4);
            if (version != V1)
            {
                throw new Exception("反序列化头信息失败，读取到不支持的版本号：" + version);
            }

            this.Command = NetUtils.ReadShort(buffer, 6);
            this.Id = NetUtils.ReadInteger(buffer, 8);
            var rc = buffer[HeaderSize - 4];
            var cs = 0x00;
            for (var i = 0; i < HeaderSize - 4; i++)
            {
                cs = cs ^ buffer[i];
            }
            // The checksum is recomputed with the same check value. A single changed byte among
            // offsets 0 to 11, or a different check value, gives a mismatch and throws.
            if (rc != (cs ^ check))
            {
                throw new Exception("反序列化头信息失败，验证信息不合法。");
            }
        }
    }

    class NetCommandCreator : INetBodyCreator
    {
        public INetSerializable CreateReader(NetHeader header)
        {
            // Only CMD_Command has a body reader here; any other command yields null.
            if (header.Command == NetHeader.CMD_Command)
            {
                return new NetCommand();
            }
            else
            {
                return null;
            }
        }
    }

    class NetCommand : INetSerializable
    {
        public String Service { get; set; }
        public String Method { get; set; }
        public Object[] Argument { get; set; }

        public void Deserialize(Stream stream)
        {
            this.Service = NetUtils.ReadString(stream);
            this.Method = NetUtils.ReadString(stream);
            // Argument count: -1 stands for a null array, 0 for an empty array, and any other
            // negative value throws.
            var len = NetUtils.ReadShort(stream);
            if (len >= 0)
            {
                this.Argument = new Object[len];
                for (var i = 0; i < len; i++)
                {
                    this.Argument[i] = NetUtils.ReadObject(stream);
                }
            }
            else
            {
                if (len != -1)
                {
                    throw new Exception("解析指令的参数出现异常，参数数量：" + len);
                }
            }
        }

        public void Serialize(CacheStream stream)
        {
            NetUtils.WriteString(stream, this.Service);
            NetUtils.WriteString(stream, this.Method);
            // A null array is written as -1 so the reader restores null rather than an empty
            // array. The count is cast to Int16, so arrays must stay at or below 32767 entries.
            if (this.Argument == null)
            {
                NetUtils.WriteShort(stream, -1);
            }
            else
            {
                var len = this.Argument.Length;
                NetUtils.WriteShort(stream, (Int16)len);
                for (var i = 0; i < len; i++)
                {
                    NetUtils.WriteObject(stream, this.Argument[i]);
                }
            }
        }
    }

    class NetResultCreator : INetBodyCreator
    {
        public INetSerializable CreateReader(NetHeader header)
        {
            // RES_Message and RES_Fails are the result kinds with a body reader here; every other
            // command gets null.
            if (header.Command == NetHeader.RES_Message)
            {
                return new NetMessage();
            }
            else if (header.Command == NetHeader.RES_Fails)
            {
                return new NetErrorResult();
            }
            else
            {
                return null;
            }
        }
    }

    class NetMessage : INetSerializable
    {
        private const Int16 V1 = 0x01;
        private String tag;
        private Object message;

        public String Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }

        public Object Message
        {
            get { return this.message; }
            set { this.message = value; }
        }

        public void Deserialize(Stream stream)
        {
            // Layout: an Int16 version 0x01, the tag string, then the message object through
            // NetUtils.ReadObject; Serialize writes the same order.
            var version = NetUtils.ReadShort(stream);
            if (version != V1)
            {
                throw new Exception(String.Format(
                    "消息的版本“{0}”不支持！",
                    version));
            }
            this.tag = NetUtils.ReadString(stream);
            this.message = NetUtils.ReadObject(stream);
        }

        public void Serialize(CacheStream stream)
        {
            NetUtils.WriteShort(stream, V1);
            NetUtils.WriteString(stream, this.tag);
            NetUtils.WriteObject(stream, this.message);
        }
    }

    class NetErrorResult : INetSerializable
    {
        // --------- 数据格式 ---------
        // 1        : Byte  : Version - 版本 - 1
        // 2        : Short : Code - 异常码
        // NLen - String : Message - 异常描述
        // ALen - Object : Data - 异常包含的数据
        // SLen - String : StackTrace - 异常堆栈
        public const Int16 V1 = 0x01;

        private Int16 code;
        private String message;
        private Object data;
        private String stacktrace;

        internal NetErrorResult() { }

        /// <summary>
        /// An exception implementing IRemoteError supplies its own code and data; any other
        /// exception gets code 0 and null data. Message and stack trace come from the exception in
        /// both cases.
        /// </summary>
        public static NetErrorResult Create(Exception ex)
        {
            var result = new NetErrorResult();
            var rerr = ex as IRemoteError;
            if (rerr != null)
            {
                result.code = rerr.ErrorCode;
                result.data = rerr.ErrorData;
            }
            else
            {
                result.code = 0;
            }
            result.message = ex.Message;
            result.stacktrace = ex.StackTrace;
            return result;
        }

        public Int16 Code { get { return this.code; } }
        public String Message { get { return this.message; } }
        public Object Data { get { return this.data; } }
        public String Stacktrace { get { return this.stacktrace; } }

        public void Deserialize(Stream stream)
        {
            // Reads a 16-bit version, then code, message, data and stack trace in the order
            // Serialize writes them.
            var version = NetUtils.ReadShort(stream);
            if (version != V1)
            {
                throw new Exception(String.Format(
                    "消息的版本“{0}”不支持！",
                    version));
            }
            this.code = NetUtils.ReadShort(stream);
            this.message = NetUtils.ReadString(stream);
            this.data = NetUtils.ReadObject(stream);
            this.stacktrace = NetUtils.ReadString(stream);
        }

        public void Serialize(CacheStream stream)
        {
            NetUtils.WriteShort(stream, V1);
            NetUtils.WriteShort(stream, this.code);
            NetUtils.WriteString(stream, this.message);
            NetUtils.WriteObject(stream, this.data);
            NetUtils.WriteString(stream, this.stacktrace);
        }
    }
}
