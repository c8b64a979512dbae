using cn.dalrerio.peltalin.checkout.domain;
using System;
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.data
{

    /// <summary>
    /// Supplies the configuration and promotion data that discount rules read. Most lookups take a
    /// nullable userId, a date and an optional uid.
    /// </summary>
    public interface DataProvider
    {

        /// <summary>
        /// 获取后台上的配置值 接口请求入口 /r/GetUserConfig
        /// </summary>
        /// <param name="userId"> 用户的userId(表ManagementAccountUid) </param>
        /// <param name="configNumber"> 配置项 </param>
        string getUserConfigValue(int? userId, int configNumber);

        /// <summary>
        /// 赠品促销_商品送商品优惠数据 接口请求入口 /r/GetPromotionGiftList
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        /// <param name="date"> 当前时间 </param>
        /// <param name="promotionCouponUid"> 活动指定的Uid </param>
        IList<PromotionGift> getPromotionGifts(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 获取商品折扣活动 接口请求入口 /r/GetPromotionProductDiscountList
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        /// <param name="date"> 当前时间 </param>
        /// <param name="promotionCouponUid"> 活动指定的Uid</param>
        IList<PromotionProductDiscountGroup> getPromotionProductDiscounts(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 获取商品兑换活动 接口请求入口 /r/GetPromotionProductRedemptionList
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        /// <param name="date"> 当前时间 </param>
        /// <param name="promotionCouponUid"> 活动指定的Uid </param>
        IList<PromotionProductRedemption> getPromotionProductRedemptions(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 获取商品第二件半价活动 接口请求入口 /r/GetPromotionProductSecondProductHalfPriceList
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        /// <param name="date"> 当前时间 </param>
        /// <param name="promotionCouponUid"> 活动指定的Uid </param>
        IList<PromotionSecondProductHalfPriceGroup> getPromotionSecondProductHalfPriceGroups(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 套餐、组合促销活动 接口请求入口 /r/GetPromotionComboList
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        /// <param name="date"> 当前时间 </param>
        /// <param name="promotionCouponUid"> 活动指定的Uid </param>
        IList<PromotionComboGroup> getPromotionComboGroups(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 商品兑换组活动 接口请求入口 /r/GetPromotionProductRedemptionGroupList        
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        /// <param name="date"> 当前时间 </param>
        /// <param name="promotionCouponUid"> 活动指定的Uid </param>
        IList<PromotionProductRedemptionGroup> getPromotionProductRedemptionGroups(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 优惠券活动满返 接口请求入口 /r/GetPromotionCashBackList
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        /// <param name="date"> 当前时间 </param>
        /// <param name="promotionCouponUid"> 活动指定的Uid </param>
        IList<PromotionCashBack> getPromotionCashBacks(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 阶梯折扣活动 接口请求入口 /r/GetPromotionGradientDiscountList
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        /// <param name="date"> 当前时间 </param>
        /// <param name="promotionCouponUid"> 活动指定的Uid </param>
        IList<PromotionGradientDiscount> getPromotionGradientDiscounts(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 查询优惠券类型的列表    接口请求入口 /r/GetPromotionCouponList
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        /// <param name="date"> 当前时间 </param>
        /// <param name="uid"> 优惠券指定的Uid </param>
        IList<PromotionCoupon> getPromotionCoupons(int? userId, DateTime? date, long? uid);

        /// <summary>
        /// 查询现金优惠券列表 接口请求入口 /r/GetCashCouponRuleList
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        /// <param name="date"> 当前时间 </param>
        /// <param name="uid"> 优惠券指定的Uid </param>
        IList<CashCouponRule> getCashCouponRules(int? userId, DateTime? date, long? uid);

        /// <summary>
        /// 查询储值卡优惠  接口请求入口 /r/GetShoppingCardRuleList
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        /// <param name="date"> 当前时间 </param>
        /// <param name="uid"> 优惠券指定的Uid </param>
        IList<ShoppingCardRule> getShoppingCardRules(int? userId, DateTime? date, long? uid);

        /// <summary>
        /// 查询促销优惠  接口请求入口 /r/GetPromotionRuleList
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        /// <param name="date"> 当前时间 </param>
        /// <param name="uid"> 优惠券指定的Uid </param>
        List<PromotionRule> getPromotionRules(int? userId, DateTime? date, long? uid);

        /// <summary>
        /// 查询场景营销活动  接口请求入口 /r/GetSaceneMarketingRuleList
        /// </summary>
        /// <param name="date"> 当前时间 </param>
        /// <param name="userId"> 用户的userId </param>
        IList<SceneMarketingRule> getSceneMarketingRules(DateTime date, int? userId);

        /// <summary>
        /// 查询会员杂通卡  接口请求 /r/GetPassProducts
        /// </summary>
        /// <param name="customerUid"> 会员customerUid </param>
        /// <param name="userId"> 用户的userId </param>
        IList<PassProduct> getPassProducts(long customerUid, int? userId);

        /// <summary>
        /// 获取积分规则配置请求 接口请求入口 /r/GetCustomerPointRule
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        CustomerPointRule getCustomerPointRule(int? userId);

        /// <summary>
        /// 获取积分兑换商品和兑换金额的规则信息请求 接口请求入口 /r/GetCustomerPointExchangeRules
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        /// <param name="giftType">
        ///            积分兑换商品和兑换金额规则的积分使用方式: -1:仅积分抵扣商品,0:按比例混合使用积分和款项抵扣商品,1:仅款项抵扣商品,10:单品促销也可参与积分抵扣  </param>
        IList<CustomerPointExchangeRule> getCustomerPointExchangeRules(int userId, int giftType);

        /// <summary>
        /// 获取可参加的积分兑换商品和兑换金额的规则信息请求 接口请求入口 /r/GetCustomerPointExchangeAvailableRuleList
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        /// <param name="giftType">
        ///            积分兑换商品和兑换金额规则的积分使用方式: -1:仅积分抵扣商品,0:按比例混合使用积分和款项抵扣商品,1:仅款项抵扣商品,10:单品促销也可参与积分抵扣 </param>
        /// <param name="giftUids">
        ///            积分抵扣活动的Uid集合  </param>
        IList<CustomerPointExchangeRule> getCustomerPointExchangeAvailableRules(int userId, int giftType, IList<long?> giftUids);

        /// <summary>
        /// 获取会员会管理信息 接口请求入口 /r/GetCustomerManagement
        /// </summary>
        CustomerManagement getCustomerManagement(int? userId);

        /// <summary>
        /// 根据会员分类id得到积分规则
        /// </summary>
        CustomerCategoryPointRule getCustomerCategoryPointRule(int? userId, long customerCategoryUid);

        /// <summary>
        /// 获取会员节日幸福日信息
        /// </summary>
        IList<CustomerCategoryFestivalPointRule> getCustomerCategoryFestivalPointRules(int? userId);

        /// <summary>
        /// 获取积分兑换商品规则_商品集合请求 接口请求入口 /r/GetCustomerPointExchangeProductDetailList
        /// </summary>
        /// <param name="customerPointRuleUid"> 对应兑换规则ID </param>
        /// <param name="userId"> 用户的userId </param>
        IList<CustomerPointExchangeProduct> getCustomerPointExchangeProducts(long customerPointRuleUid, int? userId);

        /// <summary>
        /// 获取积分兑换商品规则_商品集合请求 接口请求入口 /r/GetCustomerPointExchangeProductDetailList
        /// </summary>
        /// <param name="customerPointRuleUid"> 对应兑换规则ID </param>
        /// <param name="productUids"> 业务产品UID列表  </param>
        /// <param name="userId"> 用户的userId </param>
        IList<CustomerPointExchangeProduct> getCustomerPointExchangeProducts(long customerPointRuleUid, IList<long?> productUids, int? userId);

        /// <summary>
        /// 查询优惠券对应的产品Uid集合
        /// </summary>
        IList<long?> getPromotionProductUids(int? userId, long promotionCouponUid);

        /// <summary>
        /// 分类营销规则 /r/GetCategoryPointRules
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        IList<CategoryPointRule> getCategoryPointRules(int? userId);

        /// <summary>
        /// 用于加价购的积分规则查询优惠券对应的产品Uid集合 /r/GetCustomerPointExchangeAmount
        /// </summary>
        /// <param name="userId"> 用户的userId </param>
        IList<CustomerPointExchangeAmount> getCustomerPointExchangeAmount(int? userId);

        /// <summary>
        /// 获取货品促销-商品选数量金额 接口请求入口 /r/GetPromotionProductSelectionRuleDetail
        /// </summary>
        /// <param name="promotionProductSelectionRuleUid"> 商品选优惠规则-uid </param>
        /// <param name="userId"> 用户的userId </param>
        PromotionProductSelectionRule getPromotionProductSelectionRule(long? promotionProductSelectionRuleUid, int? userId);


        /// <summary>
        /// Serializes any object to a JSON string.
        /// </summary>
        string serializeToJson(object @object);

        /// <summary>
        /// Logs any object.
        /// </summary>
        void logData(object data);

        /// <summary>
        /// 序列化属性包
        /// </summary>
        string propertyBagMatchKey(IDictionary<string, object> bag);

        IList<PromotionRuleCustomerCategory> getPromotionRuleCustomerCategories(int? userId);

        IList<CustomerPointExchangeProductAndMoney> getCustomerPointExchangeProductAndMoney(int? userId);

        IList<SettlementRuleSelect> getSettlementRuleSelects(int? userId);
        /// <summary>
        /// Returns rules, while the method above returns the selected rules. Both take only the
        /// user id.
        /// </summary>
        IList<SettlementRule> getSettlementRules(int? userId);

        /// <summary>
        /// Like getPromotionRules, this returns a concrete List rather than an IList.
        /// </summary>
        List<PromotionStackableRule> getPromotionStackableRules(int? userId);
    }
}
