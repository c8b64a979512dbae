/*
 * Builds "forced" expected-matching rule items from the credentials on the order (promotion
 * coupons, cash coupons, shopping cards and customer privilege cards) and runs a what-if discount
 * pass with them. addForceExpecting appends items in a fixed order, skipping any rule that
 * context.ExpectedRule already matches. getForceExpectContext collects these items and, when there
 * are any, hands them to getExpectContext. That method swaps a fresh pretreat calculator, a deep
 * copy of the basket items and an empty promotion-reason map into the live result and context,
 * then runs the adjustable handlers. It builds the ExpectDiscountContext from the copied state,
 * then puts the saved calculator, basket items and reasons back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cn.dalrerio.peltalin.checkout.discount.handler;
using cn.dalrerio.peltalin.checkout.discount.rule;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;

namespace cn.dalrerio.peltalin.checkout.discount
{
    /// <summary>
    /// A single shared instance is created in the static constructor and reached through Instance;
    /// it keeps no per-call state, so every method works only on its arguments.
    /// </summary>
    public class DiscountExpectation
    {
        private static DiscountExpectation instance;
        
        static DiscountExpectation()
        {
            instance = new DiscountExpectation();
        }

        private DiscountExpectation()
        {
        }

        public static DiscountExpectation Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Each source removes duplicates only within itself and against context.ExpectedRule, not
        /// against items already in the list, so one rule reached through two kinds of credential
        /// can be appended twice.
        /// </summary>
        public void addForceExpecting(DiscountContext context, IList<ExpectedMatchingRuleItem> items)
        {
            addPromotionCouponForceExpecting(context, items);

            addCashCouponForceExpecting(context, items);

            addShoppingCardExpecting(context, items);

            addCustomerPrivilegeCardExpecting(context, items);
        }

        public void addCustomerPrivilegeCardExpecting(DiscountContext context, IList<ExpectedMatchingRuleItem> items)
        {
            // With no privilege cards the list is left unchanged.
            if (context.DiscountCredential.CustomerPrivilegeCards.Count <= 0)
            {
                return;
            }

            // A card whose cardRuleUid has already been seen is skipped whole, so two cards
            // sharing a rule contribute only the first card's items.
            IList<long> exsitsRuleUids = new List<long>();

            foreach (CustomerPrivilegeCard customerPrivilegeCard in context.DiscountCredential.CustomerPrivilegeCards)
            {
                if (exsitsRuleUids.Contains(customerPrivilegeCard.cardRuleUid))
                {
                    continue;
                }

                exsitsRuleUids.Add(customerPrivilegeCard.cardRuleUid);

                foreach (CustomerPrivilegeCardItem item in customerPrivilegeCard.items)
                {
                    // Only PROMOTION-type card items carry a rule to force; every other item type
                    // is ignored.
                    if (item.type != (int)CustomerPrivilegeCardItemType.PROMOTION)
                    {
                        continue;
                    }
                    PromotionRule promotionRule = item.promotionRule;
                    // Items whose promotion rule uid is zero or negative are skipped.
                    if (promotionRule.Uid <= 0L)
                    {
                        continue;
                    }
                    DiscountModelType discountModelType = DiscountModelTypeUtil.getDiscountModelType(promotionRule.Type);
                    // A non-null match means context.ExpectedRule already holds this discount type
                    // and rule uid, so no new item is added.
                    if (context.ExpectedRule.matchExpectedMatchRuleType(false, discountModelType, promotionRule.Uid, null) != null)
                    {
                        continue;
                    }
                    // RuleType binding identifies the item by discount type plus rule uid, and the
                    // item is marked as selected.
                    ExpectedMatchingRuleItem addItem = new ExpectedMatchingRuleItem();
                    addItem.Selected = true;
                    addItem.BindType = ExpectedMatchingBindType.RuleType;
                    addItem.DiscountType = discountModelType;
                    addItem.RuleUid = (promotionRule.Uid);
                    addItem.RuleName = promotionRule.Name;

                    items.Add(addItem);
                }
            }
        }

        public void addShoppingCardExpecting(DiscountContext context, IList<ExpectedMatchingRuleItem> items)
        {
            // When ApplyShoppingCard is false no shopping card is considered, even if cards are
            // present.
            if (context.DiscountCredential.ApplyShoppingCard == false)
            {
                return;
            }

            // Cards are reduced to one per ShoppingCardRule uid.
            IList<long> exsitsRuleUids = new List<long>();

            foreach (ShoppingCard shoppingCard in context.DiscountCredential.ShoppingCards)
            {
                ShoppingCardRule shoppingCardRule = shoppingCard.ShoppingCardRule;

                if (exsitsRuleUids.Contains(shoppingCardRule.Uid))
                {
                    continue;
                }

                exsitsRuleUids.Add(shoppingCardRule.Uid);

                PromotionRule promotionRule = shoppingCardRule.PromotionRule;

                // A card rule with its own promotion rule (uid above zero) becomes a RuleType
                // item. Otherwise it becomes a ModelType item for SHOPPING_CARD with no RuleUid.
                if (promotionRule.Uid > 0L)
                {
                    DiscountModelType discountModelType = DiscountModelTypeUtil.getDiscountModelType(promotionRule.Type);
                    if (context.ExpectedRule.matchExpectedMatchRuleType(false, discountModelType, promotionRule.Uid, null) != null)
                    {
                        continue;
                    }
                    ExpectedMatchingRuleItem addItem = new ExpectedMatchingRuleItem();
                    addItem.Selected = true;
                    addItem.BindType = ExpectedMatchingBindType.RuleType;
                    addItem.DiscountType = discountModelType;
                    addItem.RuleUid = (promotionRule.Uid);
                    addItem.RuleName = promotionRule.Name;

                    items.Add(addItem);
                }
                else
                {
                    // This check uses only the model type and the existing expected rule. For
                    // example, two cards with different rules and no promotion rule yield two
                    // SHOPPING_CARD items unless ExpectedRule already holds one.
                    if (context.ExpectedRule.matchExpectedMatchModelType(false, DiscountModelType.SHOPPING_CARD, null) != null)
                    {
                        continue;
                    }

                    ExpectedMatchingRuleItem addItem = new ExpectedMatchingRuleItem();
                    addItem.Selected = true;
                    addItem.BindType = ExpectedMatchingBindType.ModelType;
                    addItem.DiscountType = DiscountModelType.SHOPPING_CARD;
                    addItem.RuleName=shoppingCardRule.Name;

                    items.Add(addItem);
                }
            }
        }

        public void addCashCouponForceExpecting(DiscountContext context, IList<ExpectedMatchingRuleItem> items)
        {
            // Nothing is added unless ApplyCashCoupon is set.
            if (context.DiscountCredential.ApplyCashCoupon == false)
            {
                return;
            }

            // Used only as a set of seen cash coupon rule uids; the stored items are never read
            // back.
            IDictionary<long, ExpectedMatchingRuleItem> exsitsRuleItems = new Dictionary<long, ExpectedMatchingRuleItem>();

            foreach (CashCoupon cashCoupon in context.DiscountCredential.CashCoupons)
            {
                CashCouponRule cashCouponRule = cashCoupon.CashCouponRule;

                ExpectedMatchingRuleItem addItem;
                if (exsitsRuleItems.TryGetValue(cashCouponRule.Uid, out addItem))
                {
                    continue;
                }

                addItem = new ExpectedMatchingRuleItem();
                // The uid is registered before the ExpectedRule check, so a later coupon with the
                // same rule is skipped even when this one added nothing.
                exsitsRuleItems[cashCouponRule.Uid] = addItem;

                // Every cash coupon maps to PROMOTION_CASH_BACK with rule uid 0, so this check
                // gives the same answer for all of them. For example, coupons with rules 5 and 6
                // add two items, both with RuleUid 0 but with different names.
                if (context.ExpectedRule.matchExpectedMatchRuleType(false, DiscountModelType.PROMOTION_CASH_BACK, 0L, null) != null)
                {
                    continue;
                }
                addItem.Selected = true;
                addItem.BindType = ExpectedMatchingBindType.RuleType;
                addItem.DiscountType = DiscountModelType.PROMOTION_CASH_BACK;
                addItem.RuleUid = 0L;
                addItem.RuleName=(cashCouponRule.Name);
                items.Add(addItem);
            }
        }

        public void addPromotionCouponForceExpecting(DiscountContext context, IList<ExpectedMatchingRuleItem> items)
        {
            // Unlike the other sources there is no apply flag, so this runs for every coupon
            // present.
            IDictionary<long, ExpectedMatchingRuleItem> exsitsRuleItems = new Dictionary<long, ExpectedMatchingRuleItem>();

            foreach (Coupon coupon in context.DiscountCredential.Coupons)
            {
                PromotionCoupon promotionCoupon = coupon.PromotionCoupon;
                PromotionRule promotionRule = promotionCoupon.PromotionRule;

                if (promotionRule.Uid > 0L)
                {
                    ExpectedMatchingRuleItem addItem;
                    // Duplicates are keyed by the PromotionCoupon uid, not the rule uid, so two
                    // different coupons that share one rule both pass this check.
                    if (exsitsRuleItems.TryGetValue(promotionCoupon.Uid, out addItem))
                    {
                        continue;
                    }
                    addItem = new ExpectedMatchingRuleItem();
                    exsitsRuleItems[promotionCoupon.Uid] = addItem;

                    DiscountModelType discountModelType = DiscountModelTypeUtil.getDiscountModelType(promotionRule.Type);
                    if (context.ExpectedRule.matchExpectedMatchRuleType(false, discountModelType, promotionRule.Uid, null) != null)
                    {
                        continue;
                    }
                    addItem.Selected = true;
                    addItem.BindType = ExpectedMatchingBindType.RuleType;
                    addItem.DiscountType = discountModelType;
                    addItem.RuleUid = (promotionRule.Uid);
                    addItem.RuleName = promotionRule.Name;
                    items.Add(addItem);
                }
                else
                {
                    //没有优惠券本身就没有需强制参与的规则
                }
            }
        }


        public ExpectDiscountContext getForceExpectContext(DiscountContext context, DiscountResult result)
        {
            IList<ExpectedMatchingRuleItem> items = new List<ExpectedMatchingRuleItem>();
            addForceExpecting(context, items);
            // With nothing to force, an empty context is returned and no handler runs.
            if (items.Count <= 0)
            {
                return new ExpectDiscountContext();
            }
            return getExpectContext(context, result, context.HandlerContext.AdjustableHandlers, items);
        }

        public ExpectDiscountContext getExpectContext(DiscountContext context, DiscountResult result, IList<DiscountHandler> handlers, IList<ExpectedMatchingRuleItem> items)
        {
            // The live calculator and basket item list are saved here and restored after the pass,
            // so the handlers' changes land only on the replacements.
            DiscountPretreatCalculator discountPretreatCalculator = result.PretreatCalculator;
            IList<BasketItem> discountBasketItems = result.DiscountBasketItems;

            result.PretreatCalculator=new DiscountPretreatCalculator(result);
            // A deep copy is used so that handlers changing basket items during the pass do not
            // touch the real items.
            result.DiscountBasketItems = BasketItemUtil.deepcopy(discountBasketItems);

            // Handlers get their own list; items itself is kept unchanged for the expected rule
            // built below.
            IList<ExpectedMatchingRuleItem> expectRuleItems = new List<ExpectedMatchingRuleItem>(items);

            // resetPromotionReasons returns the previous map, which is put back at the end so the
            // reasons gathered in this pass are discarded.
            Dictionary<string, PromotionReason> cachePromotionReasons = context.HandlerContext.resetPromotionReasons(new Dictionary<string, PromotionReason>());

            foreach (DiscountHandler handler in handlers)
            {
                // Checked before each handler so a stop request aborts the pass with an exception.
                if (context.IsStopCalculate)
                {
                    throw new StopCalculateException();
                }
                // Customer discount rules are left out of the expected pass.
                if (handler.DiscountRule is CustomerDiscountRule ) //客户优惠用出来的意义不大 
                {
                    continue;
                }

                // Shopping card rule handlers always run a full calculation; other handlers run
                // only in expected mode and only when there are items to force.
                if ( handler.DiscountRule is global::PosCheckout.cn.dalrerio.peltalin.checkout.discount.rule.ShoppingCardDiscountRule) //会员优惠采用计算获取
                {
                    handler.calculate(result, true);
                }
                else if (expectRuleItems.Count > 0)
                {
                    handler.calculateExpected(result,expectRuleItems, true);
                }
            }

            // The expected rule is built from the caller's items, not from the list handed to the
            // handlers.
            ExpectedMatchingRule newExpectedRule = new ExpectedMatchingRule();
            newExpectedRule.ExpectedRuleItems=items;

            // The context is built while result still holds the copied basket items, so it
            // reflects the what-if pass.
            ExpectDiscountContext expectDiscountContext = getExpectContext(context, result, newExpectedRule);

            result.PretreatCalculator=(discountPretreatCalculator);
            result.DiscountBasketItems=(discountBasketItems);

            // Restored only after the context is built, so the pass's reasons never reach the real
            // map.
            context.HandlerContext.resetPromotionReasons(cachePromotionReasons);
            return expectDiscountContext;
        }

        /// <summary>
        /// Captures a reference to result's current basket items, asks DiscountSelector for the
        /// rule items matching expectedRule, and adds how much shopping card money binds to each
        /// basket item.
        /// </summary>
        public ExpectDiscountContext getExpectContext(DiscountContext context, DiscountResult result, ExpectedMatchingRule expectedRule)
        {
            ExpectDiscountContext expectDiscountContext = new ExpectDiscountContext();
            expectDiscountContext.DiscountBasketItems= result.DiscountBasketItems;
            expectDiscountContext.ExpectedRuleItems=DiscountSelector.Instance.getResultRuleItems(result, expectedRule);

            DiscountShoppingCardCalculation shoppingCardCalculation = new DiscountShoppingCardCalculation(context, result);
            expectDiscountContext.ShoppingCardUseMoney=shoppingCardCalculation.getShoppingCardBasketItemBindUseMoney();
            return expectDiscountContext;
        }

    }
}
