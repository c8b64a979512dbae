using System;

namespace BelteNia.Comm.Serialize
{
    /// <summary>
    /// 表示Json序列化的格式选项。
    /// </summary>
    [Flags]
    public enum JsonSerializeFlag
    {
        /// <summary>
        /// 标准Json格式。
        /// </summary>
        Default = 0,
        /// <summary>
        /// 数值后写类型字母（如5I、2L、1.5M），时间写为数字后加T。
        /// </summary>
        WriteValueType = 1,
        /// <summary>
        /// 对象先写出"class"类型名称。
        /// </summary>
        WriteClassType = 2,
        /// <summary>
        /// 属性名不加引号。
        /// </summary>
        IgnoreQuoteName = 4,
        /// <summary>
        /// 换行并以Tab缩进。
        /// </summary>
        UseIndent = 8,
        /// <summary>
        /// 字符串中的回车、换行、Tab原样写出。
        /// </summary>
        EscapeSpecialChar = 16
    }
}
