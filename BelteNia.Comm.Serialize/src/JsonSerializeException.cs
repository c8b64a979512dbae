using System;

namespace BelteNia.Comm.Serialize
{
    /// <summary>
    /// 表示Json序列化或反序列化错误。
    /// </summary>
    public class JsonSerializeException : Exception
    {
        /// <summary>
        /// 初始化JsonSerializeException类的新实例。
        /// </summary>
        /// <param name="isSerialize">是否在序列化时发生。</param>
        /// <param name="format">错误信息（格式字符串）。</param>
        /// <param name="args">格式参数。</param>
        public JsonSerializeException(bool isSerialize, string format, params object[] args)
            : base(args.Length == 0 ? format : string.Format(format, args))
        {
            this.IsSerialize = isSerialize;
        }

        /// <summary>
        /// 获取错误是否在序列化时发生。
        /// </summary>
        public bool IsSerialize { get; private set; }
    }
}
