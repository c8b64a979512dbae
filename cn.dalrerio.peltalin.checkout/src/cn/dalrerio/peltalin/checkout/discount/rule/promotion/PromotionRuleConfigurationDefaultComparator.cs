/*
 * Orders promotion rule configurations so that those backed by a credential the customer presents
 * come first. The constructor records each configuration's position in the given list. Compare
 * then ranks by promotion coupon, then by shopping card, then by cash coupon, and finally by that
 * recorded position. Each get*Index method returns the recorded position when the configuration's
 * rule uid is non-zero and listed in the context's DiscountCredential, and Int32.MaxValue
 * otherwise, so unmatched configurations sink below matched ones in each tier. Only configurations
 * passed to the constructor can be compared, since every comparison looks them up in
 * promotionDict.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.domain;



namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion
{
    public class PromotionRuleConfigurationDefaultComparator<T> : IComparer<T> where T : PromotionRuleConfiguration
    {
        protected DiscountContext context;

        protected Dictionary<T, Int32> promotionDict;

        public PromotionRuleConfigurationDefaultComparator(DiscountContext context, IList<T> promotionRuleConfigurations)
        {

            this.context = context;
            // If the same configuration appears twice in the list, the later index overwrites the
            // earlier one.
            this.promotionDict = new Dictionary<T, Int32>(promotionRuleConfigurations.Count);

            for (Int32 i = 0; i < promotionRuleConfigurations.Count; i++)
            {

                this.promotionDict[promotionRuleConfigurations[i]] = i;
            }
        }


        /// <summary>
        /// Example: A at position 0 has no coupon and B at position 1 has an active coupon. Their
        /// coupon indexes are Int32.MaxValue and 1, so the difference is positive and B sorts
        /// before A. The subtractions cannot overflow because every index lies between 0 and
        /// Int32.MaxValue.
        /// </summary>
        public virtual Int32 Compare(T l, T r)
        {


            //促销券促销
            Int32 couponOrder = this.getPromotionCouponIndex(l) - this.getPromotionCouponIndex(r);
            if (couponOrder != 0)
            {
                return couponOrder;
            }
            //储值促销
            Int32 shoppingCardOrder = this.getShoppingCardIndex(l) - this.getShoppingCardIndex(r);
            if (shoppingCardOrder != 0)
            {

                return shoppingCardOrder;
            }
            //代金券优惠
            Int32 cashCouponOrder = this.getCashCouponIndex(l) - this.getCashCouponIndex(r);
            if (cashCouponOrder != 0)
            {

                return cashCouponOrder;
            }

            // When no credential separates the two configurations, their original list order
            // decides.
            Int32 compare = this.promotionDict[l] - this.promotionDict[r];

            return compare;
        }

        protected virtual Int32 getCashCouponIndex(T promotionRuleConfiguration)
        {

            long ruleUid = promotionRuleConfiguration.CashCouponRule.Uid;
            // A uid of 0 is treated the same as a rule missing from the credential.
            if (ruleUid == 0)
            {

                return Int32.MaxValue;
            }

            IList<long?> activeCashCouponRuleUids = this.context.DiscountCredential.CashCouponRuleUids;

            if (activeCashCouponRuleUids.Count == 0 || !activeCashCouponRuleUids.Contains(ruleUid))
            {

                return Int32.MaxValue;
            }

            return this.promotionDict[promotionRuleConfiguration];
        }

        protected virtual Int32 getShoppingCardIndex(T promotionRuleConfiguration)
        {

            long ruleUid = promotionRuleConfiguration.ShoppingCardRule.Uid;
            if (ruleUid == 0)
            {

                return Int32.MaxValue;
            }

            IList<long?> activeShoppingCardRuleUids = this.context.DiscountCredential.ShoppingCardRuleUids;

            if (activeShoppingCardRuleUids.Count == 0 || !activeShoppingCardRuleUids.Contains(ruleUid))
            {

                return Int32.MaxValue;
            }

            return this.promotionDict[promotionRuleConfiguration];
        }

        protected virtual Int32 getPromotionCouponIndex(T promotionRuleConfiguration)
        {

            long promotionCouponUid = promotionRuleConfiguration.PromotionCoupon.Uid;
            if (promotionCouponUid == 0)
            {

                return Int32.MaxValue;
            }

            IList<long?> activeCouponUids = this.context.DiscountCredential.CouponUids;
            if (activeCouponUids.Count == 0 || !activeCouponUids.Contains(promotionCouponUid))
            {
                return Int32.MaxValue;
            }

            return this.promotionDict[promotionRuleConfiguration];
        }


    }
}
