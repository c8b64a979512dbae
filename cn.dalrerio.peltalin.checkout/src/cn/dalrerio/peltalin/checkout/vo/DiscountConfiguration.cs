/*
 * Holds one promotion rule configuration applied during discount calculation, together with the
 * composite groups it produced, and splits the totals of those groups across the credentials that
 * paid for them. The constructor stores the context, the result, the model type and the
 * configuration; callers then fill DiscountCompositeGroups. Each of the four getUsed... methods
 * that return a total or a map works out its answer on its first call and caches it in a field.
 * They must therefore be called only after the groups are complete. Coupons, cash coupons and
 * shopping cards are read from discountContext.DiscountCredential and handled in list order.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.discount;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class DiscountConfiguration
    {

        /// <summary>
        /// Source of the credential lists (Coupons, CashCoupons, ShoppingCards) that the allocation
        /// methods walk through.
        /// </summary>
        private DiscountContext discountContext;
        private DiscountResult discountResult;

        private DiscountModelType discountModelType;

        /**
         * 应用的促销规则
         */
        private PromotionRuleConfiguration configuration;

        /// <summary>
        /// Stored only through its property. No method shown here reads or updates it.
        /// </summary>
        private int usedCount = 0;

        private List<DiscountCompositeGroup> discountCompositeGroups = new List<DiscountCompositeGroup>();

        /// <summary>
        /// Cache for getUsedCouponDiscountMoneys. A null value means "not computed yet"; after the
        /// first call it holds a map, which may be empty.
        /// </summary>
        private Dictionary<Coupon, Decimal> usedCouponDiscountMoneys;

        private Dictionary<CashCoupon, Decimal> usedCashCouponDiscountMoneys;

        /// <summary>
        /// Cache for getUsedPromotionDiscountMoney. A null value means "not computed yet".
        /// </summary>
        private Decimal? usedPromotionDiscountMoney;

        private Dictionary<ShoppingCard, Decimal> usedShoppingCardUnpayMoneys;

        public DiscountConfiguration(DiscountContext discountContext, DiscountResult discountResult, DiscountModelType discountModelType, PromotionRuleConfiguration configuration)
        {
            this.discountContext = discountContext;
            this.discountResult = discountResult;
            this.discountModelType = discountModelType;
            this.configuration = configuration;
        }


        /// <summary>
        /// Not cached, unlike the other getters, so it reflects the groups as they are at each
        /// call. A null argument matches any model type. A model type that differs from this
        /// configuration's yields 0.
        /// </summary>
        public Decimal getUsedDiscountMoney(DiscountModelType? discountModelType)
        {
            Decimal discountMoney = 0;
            if (discountModelType == null || this.discountModelType == discountModelType)
            {
                foreach (DiscountCompositeGroup group in discountCompositeGroups)
                {
                    discountMoney += (Decimal)group.getTotalDiscountMoney();
                }
            }
            return discountMoney;
        }

        /// <summary>
        /// Sums the discount money of all groups, but only when the configuration has promotion
        /// rules switched on. Otherwise the result is zero.
        /// </summary>
        public Decimal getUsedPromotionDiscountMoney()
        {
            if (this.usedPromotionDiscountMoney != null)
            {
                return (Decimal)this.usedPromotionDiscountMoney;
            }

            // Set to zero before the switch is checked, so a configuration that is switched off
            // caches zero and the groups are never summed on later calls.
            this.usedPromotionDiscountMoney = Decimal.Zero;

            if (!configuration.isOpenPromotionRule())
            {
                return (Decimal)this.usedPromotionDiscountMoney;
            }

            foreach (DiscountCompositeGroup group in discountCompositeGroups)
            {
                this.usedPromotionDiscountMoney += (Decimal)group.getTotalDiscountMoney();
            }

            return (Decimal)this.usedPromotionDiscountMoney;
        }

        /// <summary>
        /// Splits each group's discount across the cash coupons whose rule uid matches this
        /// configuration's CashCouponRule. Each coupon receives one amount per configuration.
        /// </summary>
        public Dictionary<CashCoupon, Decimal> getUsedCashCouponDiscountMoneys()
        {
            if (this.usedCashCouponDiscountMoneys != null)
            {
                return this.usedCashCouponDiscountMoneys;
            }

            // The map is created and cached before the switch check, so a configuration that is
            // switched off always returns this same empty map.
            this.usedCashCouponDiscountMoneys = new Dictionary<CashCoupon, Decimal>();

            if (!configuration.isOpenCashCoupon())
            {
                return this.usedCashCouponDiscountMoneys;
            }

            foreach (DiscountCompositeGroup group in discountCompositeGroups)
            {
                // Handled one group at a time. Each group's total is divided over that group's
                // UseCount coupons, and every coupon except the last gets the rounded share.
                Decimal totalGift = (Decimal)group.getTotalDiscountMoney();

                //一个兑换券可以发送多少礼物
                Decimal eachCashCouponDiscountMoney = (Decimal)NumberUtil.getMoneyAfterRound((totalGift / group.UseCount));

                //已经发送了多少礼物
                Decimal usedGiftMoney = 0;

                // Counts the coupons picked for the current group only. It resets to zero for each
                // group.
                int pickedGiftCount = 0;
                foreach (CashCoupon cashCoupon in discountContext.DiscountCredential.CashCoupons)
                {
                    if (cashCoupon.CashCouponRuleUid != configuration.CashCouponRule.Uid)
                    {
                        continue;
                    }

                    // The map is shared by all groups, so a coupon that was given an amount for an
                    // earlier group is passed over for later ones.
                    if (usedCashCouponDiscountMoneys.ContainsKey(cashCoupon))//只能用1次
                    {
                        continue;
                    }

                    pickedGiftCount++;
                    //剩下的全给最后一个兑换券
                    if (group.UseCount == pickedGiftCount)
                    {
                        // The last coupon takes what rounding left over. For example, if the total
                        // is 10 and UseCount is 3, and rounding gives a share of 3.33, two coupons
                        // get 3.33 each and this one gets 10 - 6.66 = 3.34. If fewer matching
                        // coupons than UseCount remain, this branch is not reached, and only the
                        // full shares are recorded.
                        usedCashCouponDiscountMoneys[cashCoupon] = totalGift - usedGiftMoney;
                        break;
                    }
                    else
                    {
                        usedCashCouponDiscountMoneys[cashCoupon] = eachCashCouponDiscountMoney;
                        //实际用了多少兑换券
                        usedGiftMoney += eachCashCouponDiscountMoney;
                    }
                }
            }

            return this.usedCashCouponDiscountMoneys;
        }

        /// <summary>
        /// Spreads the discount of all groups over promotion coupons whose PromotionCouponUid
        /// matches this configuration's PromotionCoupon. As with cash coupons, the last coupon
        /// picked takes the remainder.
        /// </summary>
        public Dictionary<Coupon, Decimal> getUsedCouponDiscountMoneys()
        {
            if (this.usedCouponDiscountMoneys != null)
            {
                return this.usedCouponDiscountMoneys;
            }

            this.usedCouponDiscountMoneys = new Dictionary<Coupon, Decimal>();

            if (!configuration.isOpenPromotionCoupon())
            {
                return this.usedCouponDiscountMoneys;
            }

            // Totals are summed over all groups before any coupon is picked. Cash coupons, by
            // contrast, are split group by group.
            int totalUseCount = 0;
            Decimal totalUsedCouponDiscountMoney = 0;
            foreach (DiscountCompositeGroup group in discountCompositeGroups)
            {

                totalUseCount += group.UseCount;
                totalUsedCouponDiscountMoney += (Decimal)group.getTotalDiscountMoney();
            }

            // This is the number of coupons needed, rounded up. For example, a total use count of
            // 5 with couponToTimes() of 2 gives 5 / 2 = 2, the remainder 1 raises it to 3, and
            // three coupons share the discount.
            int usedPromotionRuleCount = totalUseCount / configuration.couponToTimes();
            if (totalUseCount % configuration.couponToTimes() != 0)
            {
                usedPromotionRuleCount++;
            }

            // When no groups exist, usedPromotionRuleCount is 0 and no coupon is used.
            if (usedPromotionRuleCount == 0)
            {
                return this.usedCouponDiscountMoneys;
            }
            // Continuing the example, a total discount of 90 over 3 coupons gives a rounded share
            // of 30 each, before the remainder is adjusted.
            Decimal singleGiveAwayAmountMoney = (Decimal)NumberUtil.getMoneyAfterRound((totalUsedCouponDiscountMoney / usedPromotionRuleCount));

            Decimal giveAwayUsedCouponMoney = 0;
            int pickedCouponCount = 0;

            // Coupons are taken in credential list order, so the coupons that come first in the
            // list are the ones used.
            foreach (Coupon coupon in discountContext.DiscountCredential.Coupons)
            {
                if (coupon.PromotionCouponUid != configuration.PromotionCoupon.Uid)
                {
                    continue;
                }

                if (usedCouponDiscountMoneys.ContainsKey(coupon))//只能用1次
                {
                    continue;
                }

                pickedCouponCount++;
                //剩下的全给最后一个券
                if (usedPromotionRuleCount == pickedCouponCount)
                {
                    // The last coupon gets the total minus what was already handed out; in the
                    // example, 90 - 60 = 30. Any rounding difference goes to this coupon, so the
                    // assigned amounts add up exactly to the total.
                    usedCouponDiscountMoneys[coupon] = totalUsedCouponDiscountMoney - giveAwayUsedCouponMoney;
                    break;
                }
                else
                {
                    usedCouponDiscountMoneys[coupon] = singleGiveAwayAmountMoney;
                    giveAwayUsedCouponMoney += singleGiveAwayAmountMoney;
                }
            }
            return this.usedCouponDiscountMoneys;
        }


        /// <summary>
        /// For each group, works out the money still unpaid and draws it from shopping cards whose
        /// rule uid matches this configuration's ShoppingCardRule. Each map value is the cumulative
        /// amount drawn from that card over all groups.
        /// </summary>
        public Dictionary<ShoppingCard, Decimal> getUsedShoppingCardUnpayMoneys()
        {
            if (this.usedShoppingCardUnpayMoneys != null)
            {
                return this.usedShoppingCardUnpayMoneys;
            }

            this.usedShoppingCardUnpayMoneys = new Dictionary<ShoppingCard, decimal>();

            if (!configuration.isOpenShoppingCard())
            {
                return this.usedShoppingCardUnpayMoneys;
            }

            foreach (DiscountCompositeGroup group in discountCompositeGroups)
            {
                // The unpaid amount is the credential money minus the discount. For example, 200
                // of credential money with a 50 discount leaves 150 to draw from cards.
                Decimal usedTotalShoppingCardMoney = (Decimal)group.getTotalDiscountMoney();
                Decimal calculatedMoney = (Decimal)group.getTotalCredentialMoney();
                Decimal allUnpayMoney = calculatedMoney - usedTotalShoppingCardMoney;

                Decimal remainingUnpayMoney = allUnpayMoney;

                foreach (ShoppingCard shoppingCard in discountContext.DiscountCredential.ShoppingCards)
                {
                    if (shoppingCard.ShoppingCardRuleUid != configuration.ShoppingCardRule.Uid)
                    {
                        continue;
                    }

                    Decimal usedThisTimeBalance = 0;

                    // Looks up how much this card has already given for earlier groups. A card
                    // that is not in the map yet counts as having given 0.
                    if (!usedShoppingCardUnpayMoneys.TryGetValue(shoppingCard, out usedThisTimeBalance))
                    {
                        usedThisTimeBalance = 0;
                    }

                    // A null Balance counts as 0. Cards with no remaining balance are skipped, so
                    // they never appear in the map through this path.
                    Decimal currentCardBalance = shoppingCard.Balance.GetValueOrDefault() - usedThisTimeBalance;
                    if (currentCardBalance <= 0)
                    {
                        continue;
                    }

                    Decimal drawnMoney = currentCardBalance;

                    // Draws the smaller of the card's remaining balance and the unpaid amount. For
                    // example, with 150 unpaid, card A (balance 100) gives 100, and card B
                    // (balance 80) gives 50.
                    if (remainingUnpayMoney.CompareTo(currentCardBalance) < 0)
                    {
                        drawnMoney = remainingUnpayMoney;
                    }

                    usedThisTimeBalance += drawnMoney;

                    // Stores the running total, not just this draw. In the example, if a later
                    // group needs 40, A has nothing left, and B gives 30 more for a stored value
                    // of 80.
                    usedShoppingCardUnpayMoneys[shoppingCard] = usedThisTimeBalance;

                    remainingUnpayMoney -= drawnMoney;
                    // Stops once the group is covered. If the matching cards run out first, the
                    // uncovered rest of the group is not recorded anywhere.
                    if (remainingUnpayMoney <= 0)
                    {
                        break;
                    }
                }
            }

            return this.usedShoppingCardUnpayMoneys;
        }

        public virtual List<DiscountCompositeGroup> DiscountCompositeGroups
        {
            get { return this.discountCompositeGroups; }
            set { this.discountCompositeGroups = value; }
        }
        public virtual int UsedCount
        {
            get { return this.usedCount; }
            set { this.usedCount = value; }
        }

        public virtual PromotionRuleConfiguration Configuration
        {
            get { return this.configuration; }
            set { this.configuration = value; }
        }
        public virtual DiscountModelType DiscountModelType
        {
            get { return this.discountModelType; }
            set { this.discountModelType = value; }
        }
    }
}
