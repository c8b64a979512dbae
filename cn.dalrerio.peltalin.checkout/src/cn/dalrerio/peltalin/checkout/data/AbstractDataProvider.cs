using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.domain;

namespace cn.dalrerio.peltalin.checkout.data
{
    /// <summary>
    /// 数据提供者抽象类<br />
    /// 各平台应基于此类实现功能与正确性均一致的数据提供者。<br />
    /// 数据提供者的作用在于打通业务逻辑和持久化数据的存取。<br />
    /// 即期望实现业务逻辑时无需关心持久化数据的实现方式（便于替换）
    /// </summary>
    abstract public class AbstractDataProvider : DataProvider
    {
        /// <summary>
        /// 从用户配置表中获取配置值
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <param name="configNumber"> 配置号 </param>
        /// <returns> 配置值字符串 </returns>
        public abstract string getUserConfigValue(int? userId, int configNumber);

        /// <summary>
        /// 获取赠品类促销
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <param name="date"> 日期 </param>
        /// <param name="promotionCouponUid"> 促销券编号 </param>
        /// <returns> 赠品类促销列表 </returns>
        public abstract IList<PromotionGift> getPromotionGifts(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 获取指定商品折扣类促销列表
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <param name="date"> 日期 </param>
        /// <param name="promotionCouponUid"> 促销券编号 </param>
        /// <returns> 指定商品折扣类促销列表 </returns>
        public abstract IList<PromotionProductDiscountGroup> getPromotionProductDiscounts(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 获取单品满赠促销
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <param name="date"> 日期 </param>
        /// <param name="promotionCouponUid"> 促销券编号 </param>
        /// <returns> 单品赠送类门店促销列表 </returns>
        public abstract IList<PromotionProductRedemption> getPromotionProductRedemptions(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 多商品第二件半价组合促销
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <param name="date"> 日期 </param>
        /// <param name="promotionCouponUid"> 促销券编号 </param>
        /// <returns> 第二件半价组合促销 </returns>
        public abstract IList<PromotionSecondProductHalfPriceGroup> getPromotionSecondProductHalfPriceGroups(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 获取组合促销列表
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <param name="date"> 日期 </param>
        /// <param name="promotionCouponUid"> 促销券编号 </param>
        /// <returns> 组合促销列表 </returns>
        public abstract IList<PromotionComboGroup> getPromotionComboGroups(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 获取多商品满赠促销列表<br />
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <param name="date"> 日期 </param>
        /// <param name="promotionCouponUid"> 促销券编号 </param>
        /// <returns> 多商品满赠促销列表 </returns>
        public abstract IList<PromotionProductRedemptionGroup> getPromotionProductRedemptionGroups(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 获取返现类促销列表
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <param name="date"> 日期 </param>
        /// <param name="promotionCouponUid"> 促销券编号 </param>
        /// <returns> 返现类促销列表 </returns>
        public abstract IList<PromotionCashBack> getPromotionCashBacks(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 获取梯度折扣促销列表
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <param name="date"> 日期 </param>
        /// <param name="promotionCouponUid"> 促销券编号 </param>
        /// <returns> 梯度折扣促销列表 </returns>
        public abstract IList<PromotionGradientDiscount> getPromotionGradientDiscounts(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 获取满减促销列表
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <param name="date"> 日期 </param>
        /// <param name="promotionCouponUid"> 促销券编号 </param>
        /// <returns> 满减促销券列表 </returns>
        public abstract IList<PromotionCoupon> getPromotionCoupons(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 获取现金券规则列表
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <param name="date"> 日期 </param>
        /// <param name="uid"> 现金券规则编号 </param>
        /// <returns> 现金券规则列表 </returns>
        public abstract IList<CashCouponRule> getCashCouponRules(int? userId, DateTime? date, long? uid);

        /// <summary>
        /// 获取储值卡规则列表
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <param name="date"> 日期 </param>
        /// <param name="uid"> 储值卡规则编号 </param>
        /// <returns> 储值卡规则列表 </returns>
        public abstract IList<ShoppingCardRule> getShoppingCardRules(int? userId, DateTime? date, long? uid);

        /// <summary>
        /// 获取可用促销规则列表<br />
        /// 获取某项促销活动(满减或折扣)的可用促销活动列表
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <param name="date"> 日期 </param>
        /// <param name="uid"> 促销规则编号 </param>
        /// <returns> 促销规则列表 </returns>
        abstract public List<PromotionRule> getPromotionRules(int? userId, DateTime? date, long? uid);

        /// <summary>
        /// 获取场景营销规则 <br />
        /// 获取某些情况下，如第一次购物满某个单价，送某种倍数的积分等
        /// </summary>
        /// <param name="date"> 日期 </param>
        /// <param name="userId"> 用户ID </param>
        /// <returns> 场景营销参与规则的列表 </returns>
        public abstract IList<SceneMarketingRule> getSceneMarketingRules(DateTime date, int? userId);

        /// <summary>
        /// 获取顾客购买的套餐商品
        /// </summary>
        /// <param name="customerUid"> 顾客编号 </param>
        /// <param name="userId"> 用户ID </param>
        /// <returns> 套餐商品的列表 </returns>
        public abstract IList<PassProduct> getPassProducts(long customerUid, int? userId);

        /// <summary>
        /// 获取消费赠送积分信息
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <returns> 消费赠送积分信息 </returns>
        public abstract CustomerPointRule getCustomerPointRule(int? userId);

        /// <summary>
        /// 获取积分兑换规则
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <param name="giftType"> 礼品类型 </param>
        /// <returns> 积分兑换规则 </returns>
        public abstract IList<CustomerPointExchangeRule> getCustomerPointExchangeRules(int userId, int giftType);

        /// <summary>
        /// 获取客户管理配置
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <returns> 客户管理配置 </returns>
        public abstract CustomerManagement getCustomerManagement(int? userId);

        /// <summary>
        /// 获取客户类别积分规则
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <param name="customerCategoryUid"> 客户类别的编号 </param>
        /// <returns> 客户类别积分规则 </returns>
        public abstract CustomerCategoryPointRule getCustomerCategoryPointRule(int? userId, long customerCategoryUid);

        /// <summary>
        /// 获取积分生日礼规则
        /// </summary>
        /// <param name="userId"> 用户ID </param>
        /// <returns> 积分生日礼规则列表 </returns>
        public abstract IList<CustomerCategoryFestivalPointRule> getCustomerCategoryFestivalPointRules(int? userId);

        /// <summary>
        /// 获取客户积分兑换商品信息
        /// </summary>
        /// <param name="customerPointRuleUid">客户积分兑换规则编号</param>
        /// <param name="userId">用户ID</param>
        /// <returns>客户积分兑换商品列表</returns>
        public abstract IList<CustomerPointExchangeProduct> getCustomerPointExchangeProducts(long customerPointRuleUid, int? userId);

        /// <summary>
        /// 获取商品促销组商品编号
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="promotionCouponUid">促销券编号</param>
        /// <returns>商品编号列表</returns>
        public abstract IList<long?> getPromotionProductUids(int? userId, long promotionCouponUid);

        /// <summary>
        /// 获取商品类别积分规则
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <returns>商品类别积分规则列表</returns>
        public abstract IList<CategoryPointRule> getCategoryPointRules(int? userId);

        /// <summary>
        /// 获取客户积分兑换规则金额
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <returns>客户积分兑换规则金额列表</returns>
        public abstract IList<CustomerPointExchangeAmount> getCustomerPointExchangeAmount(int? userId);

        /// <summary>
        ///  获取商品促销选择规则
        /// </summary>
        /// <param name="promotionProductSelectionRuleUid">商品促销选择规则编号</param>
        /// <param name="userId">用户ID</param>
        /// <returns>商品促销选择规则</returns>
        public abstract PromotionProductSelectionRule getPromotionProductSelectionRule(long? promotionProductSelectionRuleUid, int? userId);

        /// <summary>
        /// 获取促销规则与客户类别的对应表
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <returns>促销规则与客户类别的列表</returns>
        public abstract IList<PromotionRuleCustomerCategory> getPromotionRuleCustomerCategories(int? userId);

        /// <summary>
        /// 获取客户积分兑换规则金额
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <returns>客户积分兑换规则金额列表</returns>
        public abstract IList<CustomerPointExchangeProductAndMoney> getCustomerPointExchangeProductAndMoney(int? userId);

        /// <summary>
        /// 获取结算规则选择列表
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <returns>结算规则选择列表</returns>
        public abstract IList<SettlementRuleSelect> getSettlementRuleSelects(int? userId);

        /// <summary>
        /// 获取结算规则列表
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <returns>结算规则列表</returns>
        public abstract IList<SettlementRule> getSettlementRules(int? userId);

        /// <summary>
        /// 获取促销叠加规则
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <returns>促销叠加规则列表</returns>
        abstract public List<PromotionStackableRule> getPromotionStackableRules(int? userId);

        /// <summary>
        /// 针对Json格式的序列化
        /// </summary>
        /// <param name="object">业务对象</param>
        /// <returns>Json的文本</returns>
        public abstract string serializeToJson(object @object);

        /// <summary>
        /// 记录数据
        /// </summary>
        /// <param name="data">数据</param>
        public abstract void logData(object data);

        /// <summary>
        /// 为属性包数据计算匹配键
        /// </summary>
        /// <param name="bag">属性包数据</param>
        /// <returns>匹配键</returns>
        public abstract string propertyBagMatchKey(IDictionary<string, object> bag);

        /// <summary>
        /// 获取顾客可用积分兑换规则
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="giftType">礼品类型</param>
        /// <param name="giftUids">可兑换物品编号</param>
        /// <returns>积分兑换规则</returns>
        public virtual IList<CustomerPointExchangeRule> getCustomerPointExchangeAvailableRules(int userId, int giftType, IList<long?> giftUids)
        {
            // The full rule list for this gift type is fetched first and then narrowed in memory,
            // so a provider needs only to implement the unfiltered query; overriding this method
            // is the place to push the filter down into storage.
            IList<CustomerPointExchangeRule> rules = getCustomerPointExchangeRules(userId, giftType);
            // A fresh list is always returned, even when nothing matches, so callers can iterate
            // without a null check and may add to it without touching the provider's own list.
            IList<CustomerPointExchangeRule> availableRules = new List<CustomerPointExchangeRule>();

            // If the provider returns null for the rule list, this loop throws; implementations of
            // getCustomerPointExchangeRules are expected to return an empty list instead.
            foreach (CustomerPointExchangeRule rule in rules)
            {
                // A rule whose remaining quantity is zero or below is dropped. For example,
                // MaxQuantity 10 with ExchangedQuantity 10 leaves 0, and 10 with 12 leaves -2;
                // both are excluded. If either value is null the subtraction is null, the
                // comparison is false, and the rule is then judged only by its gift.
                if (rule.MaxQuantity - rule.ExchangedQuantity <= 0)
                {
                    // Exhausted rules are skipped before the gift match, so a rule with no
                    // remaining quantity is never offered even when its gift is in the requested
                    // list.
                    continue;
                }
                else if (giftUids.Contains(rule.GiftUid))
                {
                    // Rules keep the order the provider returned them in, and a rule is added at
                    // most once however many times its gift appears in giftUids.
                    availableRules.Add(rule);
                }
            }

            return availableRules;
        }

        /// <summary>
        /// 获取顾客可用积分兑换商品
        /// </summary>
        /// <param name="customerPointRuleUid">客户积分兑换规则编号</param>
        /// <param name="productUids">可兑换商品编号</param>
        /// <param name="userId">用户ID</param>
        /// <returns>客户积分兑换商品列表</returns>
        public virtual IList<CustomerPointExchangeProduct> getCustomerPointExchangeProducts(long customerPointRuleUid, IList<long?> productUids, int? userId)
        {
            // This calls the abstract two-argument overload, not this method; the argument order
            // customerPointRuleUid, userId picks it. Every product of the rule is loaded and then
            // filtered here.
            IList<CustomerPointExchangeProduct> products = getCustomerPointExchangeProducts(customerPointRuleUid, userId);
            // A new list is always returned, empty when no product matches.
            IList<CustomerPointExchangeProduct> availableProducts = new List<CustomerPointExchangeProduct>();

            foreach (CustomerPointExchangeProduct product in products)
            {
                // Only products whose ProductUid appears in productUids are kept, compared by
                // value including null. An empty productUids gives an empty result, and a null one
                // throws once the provider returns any product.
                if (productUids.Contains(product.ProductUid))
                {
                    // Provider order is preserved, and duplicates in productUids do not duplicate
                    // a product in the result.
                    availableProducts.Add(product);
                }
            }

            return availableProducts;
        }
    }
}
