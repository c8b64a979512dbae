using System;

namespace cn.dalrerio.peltalin.checkout.vo
{
    /// <summary>
    /// Lowercase member names. The value 0 (retail) is the DiscountContext default.
    /// </summary>
    [Serializable]
    public enum SalesMode
    {
        /// <summary>
        /// 零售
        /// </summary>
        retail = 0,
        /// <summary>
        /// 批发
        /// </summary>
        wholesale = 1
    }
}
