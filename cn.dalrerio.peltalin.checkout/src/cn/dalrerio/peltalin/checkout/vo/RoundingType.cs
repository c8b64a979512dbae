using System;

namespace cn.dalrerio.peltalin.checkout.vo
{

    /// <summary>
    /// The numbers skip from 5 to 11, so code that iterates or range-checks them cannot assume they
    /// are contiguous.
    /// </summary>
    [Serializable]
    public enum RoundingType
    {
        NONE = 0,// 不取整
        WIPE_ZERO_JIAO = 1,// 抹零角（去掉分位后面的数值）
        WIPE_ZERO_FEN = 2,//抹零分（去掉厘位后面的数值）
        ROUNDING_JIAO = 3,// 微整角（四舍五入到角）
        ROUNDING_FEN = 4,//微整分（四舍五入到分）
        ROUNDING_YUAN = 5,// 微整元（四舍五入到元）
        /// <summary>
        /// For example, 1.239 becomes 1.23.
        /// </summary>
        MEDIAN_DOWN = 11,// 只去掉分位后面的小数
        MEDIAN = 12,// 四舍五入到1分
        /// <summary>
        /// For example, 1.231 becomes 1.24.
        /// </summary>
        MEDIAN_UP = 13,// 只要分位后有小数则进1分
        THREE_HALF_DOWN = 14// 入2分位后四舍五入到1分位
    }
}
