/*
 * Holds one process-wide registry of discount rules keyed by discount type, with an optional
 * per-user override, and turns those rules into ordered handler lists for a checkout. Rules are
 * added through addRule, and getRules prefers a user's own list over the default one.
 * getDiscountHandlers wraps each rule in the handler type that matches its rule class.
 * initDiscountHandlerContext assembles three phases, before-adjustable, adjustable and
 * after-adjustable, and the merchant's settlement rule selections can reorder the adjustable
 * phase.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.discount.rule.point;
using cn.dalrerio.peltalin.checkout.discount.rule;
using cn.dalrerio.peltalin.checkout.discount.rule.promotion;
using cn.dalrerio.peltalin.checkout.discount.rule.promotion.impl;
using cn.dalrerio.peltalin.checkout.discount.handler;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.domain;
using PosCheckout.cn.dalrerio.peltalin.checkout.discount.rule;

namespace cn.dalrerio.peltalin.checkout.discount
{
    public class DiscountRegistrator
    {

        private static DiscountRegistrator instance = new DiscountRegistrator();

        /// <summary>
        /// Runs once, after the instance field initializer, so Instance is already set while these
        /// rule constructors run. The created objects are not kept here; ruleDict is filled only
        /// through addRule.
        /// </summary>
        static DiscountRegistrator()
        {

            new PointExchangeMoneyRule();
            new PointExchangeProductAndMoneyRule();
            new PointExchangeProductAndMoneyRuleV2();
            new PointExchangeProductRuleV2();

            new CustomerDiscountRule();
            new CustomerPassProductDiscountRule();
            new EntireDiscountRule();
            new ManualDiscountRule();
            new PaymentDiscountRule();
            new ShoppingCardDiscountRule();
            new PromotionCashBackRule();
            new PromotionComboRule();
            new PromotionGiftRule();
            new PromotionGradientDiscountRule();
            new PromotionProductDiscountRule();
            new PromotionProductRedemptionRule();
            new PromotionProductRedemptionWithOptionPackageRule();
            new PromotionSecondHalfPriceRule();
            // Fully qualified to tell it apart from the
            // PromotionProductRedemptionWithOptionPackageRule constructed above.
            new cn.dalrerio.peltalin.checkout.discount.rule.promotion.galtebex.PromotionProductRedemptionWithOptionPackageRule();
        }

        /// <summary>
        /// Maps a key built by getDefaultRuleKey or getUserRuleKey to the rules for that key, kept
        /// in the order they were added.
        /// </summary>
        private IDictionary<string, List<DiscountRule>> ruleDict = new Dictionary<string, List<DiscountRule>>();

        public static DiscountRegistrator Instance
        {
            get
            {
                return instance;
            }
        }

        private DiscountRegistrator()
        {

        }

        public void addRule(DiscountRule rule)
        {
            // Default rules apply to every user that has no rules of its own for this type.
            string key = getDefaultRuleKey(rule.getDiscountModelType());
            addRule(key, rule);
        }

        public void addRule(int userId, DiscountRule rule)
        {
            string key = getUserRuleKey(userId, rule.getDiscountModelType());
            addRule(key, rule);
        }

        private string getDefaultRuleKey(DiscountModelType discountModelType)
        {
            return "0_" + discountModelType.ToString();
        }

        private string getUserRuleKey(int userId, DiscountModelType discountModelType)
        {
            // The 0_ and 1_ prefixes keep the two key spaces apart; user 42 with PROMOTION_GIFT
            // gives 1_42_PROMOTION_GIFT.
            return "1_" + userId + "_" + discountModelType.ToString();
        }

        private void addRule(string key, DiscountRule rule)
        {
            List<DiscountRule> rules;
            if (!ruleDict.TryGetValue(key, out rules))
            {
                rules = new List<DiscountRule>();
                ruleDict[key] = rules;
            }
            // Appends without checking for duplicates, so adding the same rule twice makes it
            // appear twice.
            rules.Add(rule);
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller that changes it changes the
        /// registry.
        /// </summary>
        public List<DiscountRule> getRules(DiscountContext context, DiscountModelType discountModelType)
        {
            //优先读取用户自定义的规则，其次读取默认的优惠规则
            string key = getUserRuleKey(context.RootUserId, discountModelType);
            List<DiscountRule> rules;
            // A user list replaces the default list for that type completely; the two are never
            // merged.
            if (ruleDict.TryGetValue(key, out rules))
            {
                return rules;
            }
            key = getDefaultRuleKey(discountModelType);
            if (ruleDict.TryGetValue(key, out rules))
            {
                return rules;
            }
            // A fresh empty list is returned when neither key exists, so callers need no null
            // check.
            return new List<DiscountRule>();
        }

        public List<DiscountHandler> getDiscountHandlers(DiscountContext context, DiscountModelType discountModelType)
        {
            List<DiscountHandler> handlers = new List<DiscountHandler>();
            if (!filterExpectedDiscountType(context, discountModelType))
            {
                return handlers;
            }
            // Instance is this same object, because the constructor is private and only one
            // instance is created.
            List<DiscountRule> rules = DiscountRegistrator.Instance.getRules(context, discountModelType);
            foreach (DiscountRule rule in rules)
            {
                // Rules of any other class get no handler and are dropped. A rule matching both
                // checks is treated as a SingleDiscountRule.
                if (rule is SingleDiscountRule)
                {
                    handlers.Add(new SingleDiscountHandler(context, rule));
                }
                else if (rule is PromotionDSLRule)
                {
                    handlers.Add(new PromotionTypeDiscountHandler(context, rule));
                }
            }
            return handlers;
        }

        private bool filterExpectedDiscountType(DiscountContext context, DiscountModelType discountModelType)
        {

            // An order made only of pass products lets through only pass product discount, combo
            // and member discount; every other type yields no handlers.
            if (context.IsOnlyPassProduct
                    && discountModelType != DiscountModelType.CUSTOMER_PASS_PRODUCT_DISCOUNT
                    && discountModelType != DiscountModelType.PROMOTION_COMBO
                    && discountModelType != DiscountModelType.CUSTOMER_DISCOUNT)
            {
                return false;
            }
            return true;
        }

        public DiscountHandlerContext initDiscountHandlerContext(DiscountContext context)
        {
            DiscountHandlerContext handlerContext = new DiscountHandlerContext();
            handlerContext.BeforeAdjustableHandlers = getBeforeAdjustableDiscountRules(context);
            handlerContext.AdjustableHandlers = getAdjustableDiscountRules(context);
            handlerContext.AfterAdjustableHandlers = getAfterAdjustableDiscountRules(context);
            handlerContext.init(context);

            return handlerContext;
        }

        /// <summary>
        /// These item-level adjustments come first, in this fixed order: point exchange for product
        /// and money, manual discount, point exchange for product, then pass product discount.
        /// </summary>
        public List<DiscountHandler> getBeforeAdjustableDiscountRules(DiscountContext context)
        {
            List<DiscountHandler> handlers = new List<DiscountHandler>();
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.CUSTOMER_POINT_EXCHANGE_PRODUCT_AND_MONEY));
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.MANUAL_DISCOUNT));
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.CUSTOMER_POINT_EXCHANGE_PRODUCT));
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.CUSTOMER_PASS_PRODUCT_DISCOUNT));
            return handlers;
        }

        /// <summary>
        /// These order-level discounts run after the adjustable promotions, starting with payment
        /// discount.
        /// </summary>
        public List<DiscountHandler> getAfterAdjustableDiscountRules(DiscountContext context)
        {
            List<DiscountHandler> handlers = new List<DiscountHandler>();
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.PAYMENT_DISCOUNT));
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.ENTIRE_DISCOUNT));
            // 优化积分兑换顺序，放到订单级优惠的最后处理
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.CUSTOMER_POINT_EXCHANGE_MONEY));

            return handlers;
        }

        public List<DiscountHandler> getAdjustableDiscountRules(DiscountContext context)
        {
            // This is the default order, and it is used unchanged when the merchant has no
            // settlement rule selections.
            List<DiscountHandler> oldHandlers = getCurrentAdjustableDiscountRules(context);
            IList<SettlementRuleSelect> settlementRuleSelects = cn.dalrerio.peltalin.checkout.data.DataProviderManager.DataProvider.getSettlementRuleSelects(context.UserId);
            if (settlementRuleSelects.Count <= 0)
            {
                return oldHandlers;
            }


            List<DiscountHandler> newHandlers = new List<DiscountHandler>();
            // The merchant's selections set the order of the promotions. A promotion type that no
            // selection names is left out, and a type selected twice is added twice.
            foreach (SettlementRuleSelect settlementRuleSelect in settlementRuleSelects)
            {
                // A positive PromotionRuleUid pins the selection to one promotion. Otherwise every
                // handler of the selected type is taken as it is.
                if (settlementRuleSelect.PromotionRuleUid > 0)
                {
                    addAssignDiscountRules(newHandlers, settlementRuleSelect, oldHandlers);
                }
                else
                {
                    addBaseDiscountRules(newHandlers, settlementRuleSelect, oldHandlers);
                }
            }
            // A selection names promotion types only, so shopping card and member discount keep
            // their built-in place after the ordered promotions.
            foreach (DiscountHandler discountHandler in oldHandlers)
            {
                DiscountModelType discountModelType = discountHandler.DiscountRule.getDiscountModelType();
                if (discountModelType == DiscountModelType.SHOPPING_CARD || discountModelType == DiscountModelType.CUSTOMER_DISCOUNT)
                {
                    newHandlers.Add(discountHandler);
                }
            }
            return newHandlers;
        }

        private void addBaseDiscountRules(List<DiscountHandler> newList, SettlementRuleSelect settlementRuleSelect,
            List<DiscountHandler> list)
        {
            foreach (DiscountHandler discountHandler in list)
            {
                // The same handler objects are reused, so a type selected twice puts the same
                // instance into the list twice.
                if (discountHandler.DiscountRule.getDiscountModelType() == settlementRuleSelect.DiscountModelType)
                {
                    newList.Add(discountHandler);
                }
            }
        }

        private void addAssignDiscountRules(List<DiscountHandler> newList, SettlementRuleSelect settlementRuleSelect,
            List<DiscountHandler> list)
        {
            foreach (DiscountHandler discountHandler in list)
            {
                if (discountHandler.DiscountRule.getDiscountModelType() != settlementRuleSelect.DiscountModelType)
                {
                    continue;
                }
                // Each matching handler is replaced by a new PromotionRuleDiscountHandler built
                // from its context and rule, so the original handler is not added. Example: a
                // PROMOTION_GIFT selection with uid 7 and two gift handlers gives two new
                // handlers, each with PromotionUid 7.
                PromotionRuleDiscountHandler promotionRuleDiscountHandler = new PromotionRuleDiscountHandler(discountHandler.Context, discountHandler.DiscountRule);
                promotionRuleDiscountHandler.PromotionUid = settlementRuleSelect.PromotionRuleUid;
                newList.Add(promotionRuleDiscountHandler);
            }
        }

        /// <summary>
        /// Shopping card and member discount come last here, and getAdjustableDiscountRules keeps
        /// them last when it reorders.
        /// </summary>
        private List<DiscountHandler> getCurrentAdjustableDiscountRules(DiscountContext context)
        {
            List<DiscountHandler> handlers = new List<DiscountHandler>();
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.PROMOTION_GIFT));
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.PROMOTION_COMBO));
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.PROMOTION_PRODUCT_HALF_PRICE));
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.PROMOTION_PRODUCT_DISCOUNT));
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.PROMOTION_GRADIENT_DISCOUNT));
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.PROMOTION_PRODUCT_REDEMPTION));
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.PROMOTION_CASH_BACK));
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.SHOPPING_CARD));
            handlers.AddRange(getDiscountHandlers(context, DiscountModelType.CUSTOMER_DISCOUNT));
            return handlers;
        }


    }
}
