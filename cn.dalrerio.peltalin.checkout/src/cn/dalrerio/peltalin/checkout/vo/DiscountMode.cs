using System;

namespace cn.dalrerio.peltalin.checkout.vo
{

/// <summary>
/// The values 0 and 1 are explicit, so reordering the members does not change them.
/// </summary>
[Serializable]
    public enum DiscountMode
    {
        /// <summary>
        /// 享受活动优惠
        /// </summary>
        Enjoy_Promotion = 0,
        /// <summary>
        /// 不享受活动优惠
        /// </summary>
        No_Enjoy_Promotion = 1
    }
}
