using System;

namespace cn.dalrerio.peltalin.checkout.vo
{

    /// <summary>
    /// These numbers are independent of DiscountType and ActivityType. For example, ENTIRE_DISCOUNT
    /// is 13 here, 12 in DiscountType and 22 in ActivityType. Never convert between these enums by
    /// casting.
    /// </summary>
    [Serializable]
    public enum DiscountModelType
    {
        /// <summary>
        /// 无折扣模式
        /// </summary>
        NONE = 0,
        /// <summary>
        /// 积分兑换商品和加价购
        /// </summary>
        CUSTOMER_POINT_EXCHANGE_PRODUCT_AND_MONEY = 1,
        /// <summary>
        /// 积分兑换商品
        /// </summary>
        CUSTOMER_POINT_EXCHANGE_PRODUCT = 2,
        /// <summary>
        /// 积分兑换金额
        /// </summary>
        CUSTOMER_POINT_EXCHANGE_MONEY = 3,
        /// <summary>
        /// 赠品促销
        /// </summary>
        PROMOTION_GIFT = 4,
        /// <summary>
        /// 商品兑换
        /// </summary>
        PROMOTION_PRODUCT_REDEMPTION = 5,
        /// <summary>
        /// 商品折扣促销
        /// </summary>
        PROMOTION_PRODUCT_DISCOUNT = 6,
        /// <summary>
        /// 商品第二件半价
        /// </summary>
        PROMOTION_PRODUCT_HALF_PRICE = 7,
        /// <summary>
        /// 套装、组合促销
        /// </summary>
        PROMOTION_COMBO = 8,
        /// <summary>
        /// 现金优惠券
        /// </summary>
        PROMOTION_CASH_BACK = 9,
        /// <summary>
        /// 阶梯折扣
        /// </summary>
        PROMOTION_GRADIENT_DISCOUNT = 10,
        /// <summary>
        /// 会员折扣
        /// </summary>
        CUSTOMER_DISCOUNT = 11,
        /// <summary>
        /// 商品手动折扣
        /// </summary>
        MANUAL_DISCOUNT = 12,
        /// <summary>
        /// 整单手动折扣
        /// </summary>
        ENTIRE_DISCOUNT = 13,
        /// <summary>
        /// 会员杂通卡优惠
        /// </summary>
        CUSTOMER_PASS_PRODUCT_DISCOUNT = 14,
        /// <summary>
        /// 储值卡优惠
        /// </summary>
        SHOPPING_CARD = 15,
        /// <summary>
        /// 支付优惠
        /// </summary>
        PAYMENT_DISCOUNT = 16
    }
}
