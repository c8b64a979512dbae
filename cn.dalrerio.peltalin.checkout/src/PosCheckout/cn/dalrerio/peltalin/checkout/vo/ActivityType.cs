namespace PosCheckout.cn.dalrerio.peltalin.checkout.vo
{

    /**
     * 类型
     */
    public enum ActivityType
    {

        // ==============运营活动==========
        // 活动优惠顺位
        BASKET = 1, // 挂单
        // 赠品促销
        PROMOTION_GIFT = 11,

        // 套装、组合促销（目前：多件打折、包装盒)
        PROMOTION_COMBO = 12,

        //商品折扣促销
        PROMOTION_PRODUCT_DISCOUNT = 13,

        // 商品第二件半价促销
        PROMOTION_PRODUCT_HALF_PRICE = 14,

        // 阶梯满折促销
        PROMOTION_GRADIENT_DISCOUNT = 15,

        // 商品优惠兑换
        PROMOTION_PRODUCT_REDEMPTION = 16,

        // 现金优惠券  
        PROMOTION_CASH_BACK = 17,

        // ==============单品折扣==========  
        // 商品手动折扣
        MANUAL_DISCOUNT = 21,

        // ================收银台活动==========
        // 整单手动折扣
        ENTIRE_DISCOUNT = 22,

        // 会员折扣计算
        CUSTOMER_DISCOUNT = 23,

        // 会员积分抵扣金额
        CUSTOMER_POINT_EXCHANGE_MONEY_DISCOUNT = 24,

        // 会员积分兑换商品
        CUSTOMER_POINT_EXCHANGE_PRODUCT_DISCOUNT = 25,

        // 会员杂通卡优惠
        CUSTOMER_PASS_PRODUCT_DISCOUNT = 26,

        // 储值卡优惠
        SHOPPING_CARD_DISCOUNT = 27,

        // 支付优惠
        PAYMENT_DISCOUNT = 28,

        // 整单取整
        ROUND_DISCOUNT = 29,

        // ==============费用处理类型==========
        // 税费
        TAX_FEE = 41,

        // 服务费
        SERVICE_FEE = 42,

        // 运费
        SHIPPING_FEE = 43,

        // 小费
        GRATUITY_FEE = 44,

        // 茶位费
        COVERCHARGE_FEE = 45,

        // 包装盒
        PACKAGE_FEE = 46,

        // 打包费
        BOX_FEE = 47,

        // 附加费
        SURCHARGE_FEE = 48,

        // 其他费用
        EXTRA_FEE = 49,

        // 堂食餐费
        MEAL_FEE = 50
    }
}
