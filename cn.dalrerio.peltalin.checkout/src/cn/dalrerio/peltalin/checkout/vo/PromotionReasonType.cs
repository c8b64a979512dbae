using System;
using System.ComponentModel;

namespace cn.dalrerio.peltalin.checkout.vo
{
    /// <summary>
    /// Values are implicit and follow declaration order. The Description attribute holds the
    /// display text for each reason.
    /// </summary>
    public enum PromotionReasonType
    {
        /// <summary>
        /// 未在活动日期范围内
        /// </summary>
        [Description("未在生效时间内")]
        DateTime,
        /// <summary>
        /// 会员专享不满足
        /// </summary>
        [Description("会员专享不满足")]
        ForCustomer,
        /// <summary>
        /// 支付方式不满足
        /// </summary>
        [Description("支付方式不满足")]
        Paymethod,
        /// <summary>
        /// 促销模式活动不满足
        /// </summary>
        [Description("促销模式活动不满足")]
        Mode,
        /// <summary>
        /// 不可叠加使用
        /// </summary>
        [Description("不可叠加使用")]
        Mutex,
        /// <summary>
        /// 消费商品不满足
        /// </summary>
        [Description("消费商品不满足")]
        BasketItem,
        /// <summary>
        /// 消费金额未达到
        /// </summary>
        [Description("消费金额未达到")]
        MoneyRequire,
        /// <summary>
        /// 超出使用次数限制
        /// </summary>
        [Description("超出使用次数限制")]
        CountLimit
    }
}
