using System;

namespace cn.dalrerio.peltalin.checkout.vo
{
    /// <summary>
    /// SALE, value 0, is the DiscountContext default.
    /// </summary>
    [Serializable]
    public enum SalesType
    {
        /// <summary>
        /// 销售
        /// </summary>
        SALE = 0,
        /// <summary>
        /// 退货
        /// </summary>
        REFUND = 1
    }
}
