/*
 * Carries the outcome of a coupon combination: the total money, the coupon discount used, the
 * total after discounts with the additional price added, the expected rule items and the promotion
 * coupons involved. The class only stores values and computes nothing.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.domain;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class CombineResult
    {

        private Decimal? totalMoney;

        private Decimal? usedCouponDiscountMoney;

        /// <summary>
        /// Starts at zero, while totalMoney and usedCouponDiscountMoney start as null. Readers that
        /// do arithmetic must handle null for those two fields but not, by default, for this one.
        /// </summary>
        private Decimal? totalAmountAfterDiscountAppliedWithAdditionalPrice = Decimal.Zero;

        /// <summary>
        /// Starts as an empty list rather than null, so callers can add to it straight away. The
        /// setter can still replace it with null.
        /// </summary>
        private List<ExpectedMatchingRuleItem> expectedItems = new List<ExpectedMatchingRuleItem>();

        private List<PromotionCoupon> promotionCoupons = new List<PromotionCoupon>();

        public virtual Decimal? TotalAmountAfterDiscountAppliedWithAdditionalPrice
        {
            get { return this.totalAmountAfterDiscountAppliedWithAdditionalPrice; }
            set { this.totalAmountAfterDiscountAppliedWithAdditionalPrice = value; }
        }
        public virtual Decimal? TotalMoney
        {
            get { return this.totalMoney; }
            set { this.totalMoney = value; }
        }
        public virtual Decimal? UsedCouponDiscountMoney
        {
            get { return this.usedCouponDiscountMoney; }
            set { this.usedCouponDiscountMoney = value; }
        }
        public virtual List<ExpectedMatchingRuleItem> ExpectedItems
        {
            get { return this.expectedItems; }
            set { this.expectedItems = value; }
        }
        public virtual List<PromotionCoupon> PromotionCoupons
        {
            get { return this.promotionCoupons; }
            set { this.promotionCoupons = value; }
        }
    }
}
