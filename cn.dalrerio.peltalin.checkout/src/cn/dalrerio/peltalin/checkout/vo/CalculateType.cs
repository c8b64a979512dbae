using System;

namespace cn.dalrerio.peltalin.checkout.vo
{

    /// <summary>
    /// Values are fixed numbers (0 to 3). Keep them if they are stored or sent elsewhere.
    /// </summary>
    [Serializable]
    public enum CalculateType
    {
        /// <summary>
        /// 计算金额
        /// </summary>
        Money = 0,
        /// <summary>
        /// 计算价格
        /// </summary>
        Price = 1,
        /// <summary>
        /// 计算折扣
        /// </summary>
        Discount = 2,
        /// <summary>
        /// 计算后金额
        /// </summary>
        MoneyAfter = 3
    }
}
