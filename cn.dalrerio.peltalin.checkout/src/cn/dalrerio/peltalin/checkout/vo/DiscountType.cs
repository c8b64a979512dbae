using System;

namespace cn.dalrerio.peltalin.checkout.vo
{

/// <summary>
/// These numbers are separate from DiscountModelType. For example, PROMOTION_GIFT is 1 here but 4
/// there.
/// </summary>
[Serializable]
    public enum DiscountType
    {
        /// <summary>
        /// 无折扣类型
        /// </summary>
        NONE = 0,
        /// <summary>
        /// 赠品促销
        /// </summary>
        PROMOTION_GIFT = 1,
        /// <summary>
        /// 商品兑换
        /// </summary>
        PROMOTION_PRODUCT_REDEMPTION = 2,
        /// <summary>
        /// 商品促销
        /// </summary>
        PROMOTION_PRODUCT_DISCOUNT = 3,
        /// <summary>
        /// 第二件半价
        /// </summary>
        PROMOTION_PRODUCT_HALF_PRICE = 4,
        /// <summary>
        /// 会员折扣
        /// </summary>
        CUSTOMER_DISCOUNT = 5,
        /// <summary>
        /// 商品手动折扣
        /// </summary>
        ITEM_MANUAL_DISCOUNT = 6,
        /// <summary>
        /// 套装、组合促销（多件打折、包装盒）
        /// </summary>
        PROMOTION_COMBO = 7,
        /// <summary>
        /// 现金优惠券
        /// </summary>
        PROMOTION_CASH_BACK = 8,
        /// <summary>
        /// 会员杂通卡优惠
        /// </summary>
        CUSTOMER_PASS_PRODUCT_DISCOUNT = 9,
        /// <summary>
        /// 积分兑换商品金额
        /// </summary>
        CUSTOMER_POINT_EXCHANGE_MONEY_DISCOUNT = 10, 
        /// <summary>
        /// 积分兑换商品
        /// </summary>
        CUSTOMER_POINT_EXCHANGE_PRODUCT_DISCOUNT = 11,
        /// <summary>
        /// 整单手动折扣
        /// </summary>
        ENTIRE_DISCOUNT = 12,
        /// <summary>
        /// 阶梯折扣
        /// </summary>
        PROMOTION_GRADIENT_DISCOUNT = 13,
        /// <summary>
        /// 会员享受折扣
        /// </summary>
        ENJOY_CUSTOMER_DISCOUNT = 14,
        /// <summary>
        /// 会员享受现金优惠券
        /// </summary>
        ENJOY_CASH_BACK_DISCOUNT = 15,
        /// <summary>
        /// 客户折扣(积分兑换金额和积分兑换商品)
        /// </summary>
        CUSTOMER_POINT_EXCHANGE_DISCOUNT = 16
    }
}
