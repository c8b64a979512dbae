/*
 * Implements the cash-back promotion type: it loads cash-back promotions and turns each
 * cash-coupon rule the customer holds a coupon for into an extra cash-back promotion. For each
 * promotion it keeps only the basket items that qualify and works out how many times the rule
 * applies from the coupons held, the spend threshold and the back amount. It then splits the total
 * back amount across those items in proportion to their amounts. The cap from tryDoPromotion is
 * passed as stackableTimes and timeCount into doPromotionCashBack, which reuses
 * initDiscountCompositeGroup to build the group its per-item discounts attach to.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.util;
using System.Linq;

namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion.impl
{
    public class PromotionCashBackRule : PromotionDSLRule
    {
        /// <summary>
        /// Every construction passes the new instance to DiscountRegistrator.addRule, so the rule
        /// becomes known to the registrator as soon as it is created.
        /// </summary>
        public PromotionCashBackRule()
        {
            DiscountRegistrator.Instance.addRule(this);
        }

        public override DiscountModelType getDiscountModelType()
        {
            return DiscountModelType.PROMOTION_CASH_BACK;
        }

        public override List<PromotionRuleConfiguration> loadPromotions(int? userId, DateTime? date, long? promotionCouponUid)
        {
            IList<PromotionCashBack> items = DataProviderManager.DataProvider.getPromotionCashBacks(userId, date, promotionCouponUid);
            // Cast upcasts each element, because an IList<PromotionCashBack> cannot be used
            // directly as a List<PromotionRuleConfiguration>.
            return items.Cast<PromotionRuleConfiguration>().ToList();
        }

        public override DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context, PromotionRuleConfiguration promotion, bool clonePromotion = false)
        {
            // With clonePromotion true the model holds promotion.Clone<PromotionCashBack>()
            // instead of the passed object, so later writes to the group's configuration, such as
            // the privilege card item id, go to that returned object.
            DiscountModel discountModel = new DiscountModel(getDiscountModelType(), clonePromotion ? promotion.Clone<PromotionCashBack>() : promotion);

            DiscountCompositeGroup discountCompositeGroup = new DiscountCompositeGroup(discountModel);

            //三大折扣+组合+第二份半价(+优惠券 目标：不包含会员折扣)
            if (DiscountSwitch.cashBackSuperPromotion(context.UserId))
            {
                // The combined models list the other discount types that may stack with this cash
                // back; each block below is gated by a per-user switch or by the promotion's own
                // flag.
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_GIFT));
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_COMBO));
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_PRODUCT_HALF_PRICE));
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_PRODUCT_DISCOUNT));
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_GRADIENT_DISCOUNT));
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_PRODUCT_REDEMPTION));
            }

            //满返优惠券
            if (DiscountSwitch.diffCashBackSuper(context.UserId))
            {
                // Adding this rule's own type lets one cash-back promotion combine with another
                // cash back.
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_CASH_BACK));
            }

            //满返+人工特价
            if (DiscountSwitch.manualSuperCashBackDiscount(context.UserId))
            {
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.MANUAL_DISCOUNT));
            }

            //优惠券+会员折扣
            if (promotion.PromotionRule.EnjoyCustomerDiscount)
            {
                
                // Promotions built from cash coupons in parseCashCoupon always set
                // EnjoyCustomerDiscount, so they always allow the customer discount to combine.
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.CUSTOMER_DISCOUNT));
            }

            return discountCompositeGroup;
        }

        /// <summary>
        /// Returns 1 when no coupon card is open. Otherwise the cap is the coupon-configured
        /// StackableQuantity, or 1, limited by the coupons the customer holds. Example:
        /// coupon-initialised, StackableQuantity 3, two promotion coupons and no cash coupons gives
        /// min(3, 2) = 2. With no coupons held it returns 0.
        /// </summary>
        public override int getStackableTimes(DiscountContext context, DiscountResult result, PromotionRuleConfiguration item, ExpectedMatchingRuleItem expectedItem)
        {
            PromotionCashBack promotionCashBack = (PromotionCashBack)item;
            int stackableTimes = 1;
            if (promotionCashBack.isOpenCouponCard())
            {
                if (promotionCashBack.PromotionRule.isInitByCoupon() && promotionCashBack.StackableQuantity != null && promotionCashBack.StackableQuantity > 0)
                {
                    stackableTimes = (int)promotionCashBack.StackableQuantity;
                }
                int count = 0;
                if (promotionCashBack.isOpenPromotionCoupon())
                {
                    count += context.DiscountCredential.getCouponSize(promotionCashBack.PromotionCoupon.Uid);
                }
                if (promotionCashBack.isOpenCashCoupon())
                {
                    count += context.DiscountCredential.getCashCouponSize(promotionCashBack.CashCouponRule.Uid);
                }
                stackableTimes = Math.Min(stackableTimes, count);
            }

            return stackableTimes;
        }

        public override bool tryDoPromotion(DiscountPretreatorContext pretreatorContext)
        {
            PromotionCashBack promotionCashBack = (PromotionCashBack)pretreatorContext.PromotionRule;
            IList<BasketItem> basketItems = pretreatorContext.BasketItems;
            // Lifted comparison makes a null total fail the first check below, the same way a zero
            // or negative total does.
            int stackableTimes = pretreatorContext.StackableTimes;
            DiscountContext discountContext = pretreatorContext.DiscountContext;
            DiscountResult discountResult = pretreatorContext.DiscountResult;
            //用于计算满返的商品总额
            decimal? totalMoney = BasketItemUtil.totalMoney(DiscountMode.Enjoy_Promotion, basketItems);

            // This first check, a missing or non-positive total or one below RequireAmount, is the
            // only failure that records a reason; a timeCount of zero later returns false
            // silently.
            if (!(totalMoney > 0) || promotionCashBack.RequireAmount > totalMoney)
            {
                discountContext.HandlerContext.addPromotionReason(discountResult, new PromotionReason(promotionCashBack, PromotionReasonType.MoneyRequire));
                return false;
            }

            int stackableQuantity = 1;
            // StackableQuantity is used as the count per stack only for promotion-initialised
            // rules; for coupon-initialised rules getStackableTimes already used it as the cap on
            // stackable times.
            if (promotionCashBack.PromotionRule.isInitByPromotion() && promotionCashBack.StackableQuantity != null && promotionCashBack.StackableQuantity > 0)
            {
                stackableQuantity = (int)promotionCashBack.StackableQuantity;
            }

            // timeCount is how many times BackAmount is granted. Example: stackableTimes 2 and
            // stackableQuantity 3 give 6 before the money caps below.
            int timeCount = stackableTimes * stackableQuantity;
            if (promotionCashBack.RequireAmount > 0)
            {
                // The decimal division is truncated by the int cast, so a total of 250 with
                // RequireAmount 100 allows 2. stackableTimes is then recomputed as the ceiling of
                // timeCount / stackableQuantity, here 2/3 rounded up = 1 stack used.
                timeCount = Math.Min(timeCount, (int)(totalMoney / promotionCashBack.RequireAmount).Value);
                stackableTimes = timeCount / stackableQuantity;
                if (timeCount % stackableQuantity != 0)
                {
                    stackableTimes++;
                }
            }
            if (promotionCashBack.BackAmount > 0)
            {
                // The cap is the ceiling of totalMoney / BackAmount, so the granted amount may
                // exceed the total by less than one BackAmount; doPromotionCashBack later clips
                // backAmounts to the total. Example: total 30 with BackAmount 50 allows 1.
                if (totalMoney % promotionCashBack.BackAmount == 0)
                {
                    timeCount = Math.Min(timeCount, (int)(totalMoney / promotionCashBack.BackAmount).Value);
                } else
                {
                    timeCount = Math.Min(timeCount, (int)(totalMoney / promotionCashBack.BackAmount).Value + 1);
                }
                stackableTimes = timeCount / stackableQuantity;
                if (timeCount % stackableQuantity != 0)
                {
                    stackableTimes++;
                }
            }
            if (timeCount <= 0)
            {
                return false;
            }
            // When DoPromotion is false the method only reports whether the rule can apply and
            // adds no discounts.
            if (pretreatorContext.DoPromotion)
            {
                doPromotionCashBack(pretreatorContext, stackableTimes, timeCount);
            }
            return true;
        }

        /**
         * 满返处理
         */
        private void doPromotionCashBack(DiscountPretreatorContext pretreatorContext, int stackableTimes, int timeCount)
        {
            DiscountContext discountContext = pretreatorContext.DiscountContext;
            DiscountResult discountResult = pretreatorContext.DiscountResult;
            PromotionCashBack promotionCashBack = (PromotionCashBack)pretreatorContext.PromotionRule;
            ExpectedMatchingRuleItem expectedItem = pretreatorContext.ExpectedRuleItem;
            IList<BasketItem> basketItems = pretreatorContext.BasketItems;

            // The group records stackableTimes as its use count, while timeCount sets the money
            // granted.
            DiscountCompositeGroup discountCompositeGroup = initDiscountCompositeGroup(discountContext, promotionCashBack, true);
            discountCompositeGroup.addUseCount(stackableTimes);
            if (expectedItem != null)
            {
                discountCompositeGroup.addExpectedRuleItem(new ExpectedMatchedRuleItem(expectedItem, stackableTimes));
            }

            doCustomerPrivilegeCard(discountContext, promotionCashBack, discountCompositeGroup);

            //计算满返折扣
            decimal? totalMoney = BasketItemUtil.totalMoney(DiscountMode.Enjoy_Promotion, basketItems);

            // backAmounts is BackAmount × timeCount capped at the basket total, so the discount
            // never exceeds what the qualifying items cost.
            decimal? backAmounts = promotionCashBack.BackAmount * timeCount;
            if (totalMoney.Value.CompareTo(backAmounts.Value) < 0)
            {
                backAmounts = totalMoney;
            }

            decimal? residueBackAmount = backAmounts;

            decimal? residueTotalMoney = totalMoney;

            // Items are walked from last to first, and residueTotalMoney counts down the amount
            // not yet visited. When it reaches zero the current item receives whatever back amount
            // is left instead of a rounded share, so rounding remainders land on that item and the
            // parts add up to backAmounts.
            for (int size = basketItems.Count - 1; size >= 0; size--)
            {

                BasketItem basketItem = basketItems[size];

                decimal? basketItemTotalMoney = basketItem.getTotalMoney(DiscountMode.Enjoy_Promotion);

                // Items with a zero amount get no discount and are not moved by moveToTrg;
                // skipping them also keeps addBasketItemDiscountComposite from dividing by zero.
                if (basketItemTotalMoney.GetValueOrDefault().CompareTo(0) == 0) continue;

                residueTotalMoney -= basketItemTotalMoney;

                if (residueTotalMoney.GetValueOrDefault().CompareTo(0) == 0) {
                    addBasketItemDiscountComposite(discountResult, discountCompositeGroup, basketItem, residueBackAmount);

                } else
                {

                    // The share is proportional to the item's amount and rounded by NumberUtil.
                    // Example: backAmounts 40 over items of 150 and 100: the 100 item gets 16,
                    // then the 150 item, reached last, gets the remaining 24.
                    decimal? currAmount = NumberUtil.getMoneyAfterRound(backAmounts * basketItemTotalMoney / totalMoney);
                    addBasketItemDiscountComposite(discountResult, discountCompositeGroup, basketItem, currAmount);
                    residueBackAmount = residueBackAmount - currAmount;

                }
                // Each item that received a share is passed to moveToTrg after its discount is
                // attached.
                pretreatorContext.moveToTrg(basketItem);
            }

        }

        /// <summary>
        /// Applies only to privilege-card rules. It copies the id of the first PROMOTION-type card
        /// item whose targetRuleUid matches this rule, searching cards in order, onto the group's
        /// configuration; breakFlag stops the outer loop once a match is found.
        /// </summary>
        private void doCustomerPrivilegeCard(DiscountContext context, PromotionCashBack promotionCashBack, DiscountCompositeGroup discountCompositeGroup)
        {
            if (!promotionCashBack.PromotionRule.isPrivilegeCard()){
                return;
            }

            IList<CustomerPrivilegeCard> customerPrivilegeCards = context.DiscountCredential.CustomerPrivilegeCards;

            if (! (customerPrivilegeCards.Count > 0)){
                return;
            }

            long ruleUid = promotionCashBack.PromotionRule.Uid;

            foreach (CustomerPrivilegeCard customerPrivilegeCard in customerPrivilegeCards)
            {
                bool breakFlag = false;
                foreach (CustomerPrivilegeCardItem customerPrivilegeCardItem in customerPrivilegeCard.items)
                {
                    if (customerPrivilegeCardItem.type != (int)CustomerPrivilegeCardItemType.PROMOTION)
                    {
                        continue;
                    }

                    if (customerPrivilegeCardItem.targetRuleUid != ruleUid)
                    {
                        continue;
                    }

                    discountCompositeGroup.DiscountModel.PromotionRuleConfiguration.CustomerPrivilegeCardItem.id = customerPrivilegeCardItem.id;

                    breakFlag = true;
                    break;
                }

                if (breakFlag)
                {
                    break;
                }
            }
        }

        private void addBasketItemDiscountComposite(DiscountResult result, DiscountCompositeGroup discountCompositeGroup,
                                                    BasketItem basketItem, decimal? backAmount)
        {
            // The credential fields keep the item's pre-discount amount and price, while the
            // discount fields describe the reduction.
            decimal? basketItemTotalPrice = basketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);

            decimal? basketItemTotalMoney = basketItem.getTotalMoney(DiscountMode.Enjoy_Promotion);

            DiscountComposite discountComposite = new DiscountComposite(discountCompositeGroup, basketItem);
            discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
            discountComposite.CalculateType = CalculateType.Money;
            discountComposite.DiscountType = DiscountType.PROMOTION_CASH_BACK;
            discountComposite.Quantity = basketItem.Quantity;
            discountComposite.DiscountMoney = backAmount;
            // DiscountPrice is the unit-price reduction: the total price minus the rounded
            // per-unit price after the cash back. Example: amount 100, quantity 2, back 16 gives
            // (100 − 16) / 2 = 42, so DiscountPrice = price − 42.
            discountComposite.DiscountPrice = basketItemTotalPrice
                    - NumberUtil.getPriceAfterRound((basketItemTotalMoney - backAmount) / basketItem.Quantity);
            // Discount is the remaining percentage, so back 16 on 100 gives 84.
            discountComposite.Discount = NumberUtil.getRateAfterRound(100 - backAmount / basketItemTotalMoney * 100);

            discountComposite.CredentialMoney = basketItemTotalMoney;
            discountComposite.CredentialPrice = basketItemTotalPrice;

            basketItem.addDiscountComposite(discountComposite);
        }

        public override List<PromotionRuleConfiguration> queryPromotions(DiscountContext context)
        {
            // Cash-coupon-derived promotions are appended after the promotions returned by the
            // base query.
            List<PromotionRuleConfiguration> items = base.queryPromotions(context);
            //解析CashCoupon
            IList<PromotionCashBack> cashCoupons = parseCashCoupon(context);
            items.AddRange(cashCoupons);
            return items;

        }

        private List<PromotionCashBack> parseCashCoupon(DiscountContext context)
        {
            List<PromotionCashBack> items = new List<PromotionCashBack>();

            // When cash coupons aren't applied to this order, no coupon-based promotions are
            // added.
            if (!context.DiscountCredential.ApplyCashCoupon)
            {
                return items;
            }

            IList<CashCouponRule> cashCouponRules = DataProviderManager.DataProvider.getCashCouponRules(context.UserId, context.DiscountDate.Date, null);

            foreach (CashCouponRule cashCouponRule in cashCouponRules)
            {
                // A null Enable counts as enabled; only an explicit 0 skips the rule.
                if (cashCouponRule.Enable != null && cashCouponRule.Enable == 0) continue;

                bool isExist = false;
                // A rule becomes a promotion only if the customer holds at least one cash coupon
                // whose CashCouponRuleUid matches it.
                foreach (CashCoupon cashCoupon in context.DiscountCredential.CashCoupons)
                {
                    if (cashCouponRule.Uid == cashCoupon.CashCouponRuleUid)
                    {
                        isExist = true;
                        break;
                    }
                }
                if (!isExist) continue;

                //现金劵(变成满返券)
                PromotionCashBack promotionCashBack = new PromotionCashBack();
                PromotionRule promotionRule = promotionCashBack.PromotionRule;

                //开始时间
                promotionRule.StartDateTime = cashCouponRule.AvailableBeginTime;
                // The start time is the earlier of AvailableBeginTime and StartDatetime, and
                // StartDatetime is used when AvailableBeginTime is null.
                if (promotionRule.StartDateTime == null || (cashCouponRule.StartDatetime != null && cashCouponRule.StartDatetime < promotionRule.StartDateTime))
                {
                    promotionRule.StartDateTime = cashCouponRule.StartDatetime;
                }
                //结束时间 
                promotionRule.EndDateTime = cashCouponRule.AvailableEndTime;
                // The end time is the later of the two end values, so the combined window spans
                // both ranges.
                if (promotionRule.EndDateTime == null || (cashCouponRule.EndDatetime != null && cashCouponRule.EndDatetime > promotionRule.EndDateTime))
                {
                    promotionRule.EndDateTime = cashCouponRule.EndDatetime;
                }

                promotionRule.UseType = (int)PromotionUseType.COMMON_COUPON_USE;

                promotionCashBack.StackableQuantity = cashCouponRule.StackableQuantity;
                promotionCashBack.PromotionProductSelectionRuleUid = cashCouponRule.PromotionProductSelectionRuleUid;

                promotionCashBack.CashCouponRule.Uid = cashCouponRule.Uid;
                promotionCashBack.PromotionRule.EnjoyCustomerDiscount = true;
                // With RequireAmount 0 there is no spend threshold, and tryDoPromotion skips its
                // RequireAmount cap. BackAmount becomes the coupon's CashAmount, or 0 when unset.
                promotionCashBack.RequireAmount = 0;
                promotionCashBack.BackAmount = cashCouponRule.CashAmount.GetValueOrDefault();
                items.Add(promotionCashBack);
            }
            return items;
        }

        public override void filterPromotionsWithBasket(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            // Walking backwards lets RemoveAt drop an item without shifting the indices still to
            // be visited.
            for (int size = items.Count - 1; size >= 0; size--)
            {

                PromotionCashBack promotionCashBack = (PromotionCashBack)items[size];

                // A promotion is dropped, with a BasketItem reason recorded, when no basket item
                // passes filterBasketItems.
                IList<BasketItem> subBasketItems = filterBasketItems(context, promotionCashBack, context.Basket.BasketItems, null);
                if (subBasketItems.Count == 0)
                {
                    context.HandlerContext.addPromotionReason(new PromotionReason(promotionCashBack, PromotionReasonType.BasketItem));
                    items.RemoveAt(size);
                }
            }
        }

        public override IList<BasketItem> filterBasketItems(DiscountContext context, PromotionRuleConfiguration promotion,
                                           IList<BasketItem> basketItems, ExpectedMatchingRuleItem expectedItem)
        {
            PromotionCashBack promotionCashBack = (PromotionCashBack)promotion;

            // Builds the group without cloning so RuleFilter can check which items may take this
            // cash back alongside their existing discounts.
            DiscountCompositeGroup discountCompositeGroup = initDiscountCompositeGroup(context, promotionCashBack, false);
            basketItems = context.HandlerContext.RuleFilter.basketItemsEnjoyDiscountModel(basketItems, discountCompositeGroup);

            for (int size = basketItems.Count - 1; size >= 0; size--)
            {
                BasketItem basketItem = basketItems[size];
                // Items that already carry a CUSTOMER_PASS_PRODUCT_DISCOUNT are excluded from the
                // cash back.
                if (basketItem.hasDiscountType(DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT))
                {
                    basketItems.Remove(basketItem);
                }
            }

            // Returning early on an empty list skips the product-selection lookup.
            if (basketItems.Count <= 0)
            {
                return basketItems;
            }

            PromotionProductSelectionRule promotionProductSelectionRule = DataProviderManager.DataProvider.getPromotionProductSelectionRule(promotionCashBack.PromotionProductSelectionRuleUid, context.UserId);
            // Last step: only items matching the promotion's product selection rule remain.
            basketItems = PromotionProductSelectionFilter.filter(basketItems, promotionProductSelectionRule);

            return basketItems;
        }

        /// <summary>
        /// Checks only the product selection rule for a single item; the discount-model and
        /// pass-product filters in filterBasketItems are not applied here.
        /// </summary>
        public override bool isInScope(DiscountContext context, PromotionRuleConfiguration promotion, BasketItem basketItem)
        {
            PromotionCashBack promotionCashBack = (PromotionCashBack)promotion;
            PromotionProductSelectionRule promotionProductSelectionRule = DataProviderManager.DataProvider.getPromotionProductSelectionRule(promotionCashBack.PromotionProductSelectionRuleUid, context.UserId);
            IList<BasketItem> basketItems = PromotionProductSelectionFilter.filter(new List<BasketItem>() { basketItem }, promotionProductSelectionRule);
            return basketItems.Count > 0;
        }

    }
}
