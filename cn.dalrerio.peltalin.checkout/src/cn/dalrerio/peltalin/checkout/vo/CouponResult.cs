/*
 * Pairs one Coupon with two money totals: the total money and the total after discounts with the
 * additional price added. It is built either from the coupon alone or with both totals given.
 */
using System;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.domain;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class CouponResult
    {

        private Coupon coupon;

        private Decimal? totalMoney = Decimal.Zero;

        private Decimal? totalAmountAfterDiscountAppliedWithAdditionalPrice = Decimal.Zero;

        /// <summary>
        /// Leaves both totals at their zero defaults, so a result built this way reads as zero
        /// money rather than null.
        /// </summary>
        public CouponResult(Coupon coupon)
        {
            this.coupon = coupon;
        }

        /// <summary>
        /// Stores the given totals as they are. Passing null overwrites the zero defaults, so these
        /// values can be null afterwards.
        /// </summary>
        public CouponResult(Coupon coupon, Decimal? totalMoney, Decimal? totalAmountAfterDiscountAppliedWithAdditionalPrice)
        {
            this.coupon = coupon;
            this.totalMoney = totalMoney;
            this.totalAmountAfterDiscountAppliedWithAdditionalPrice = totalAmountAfterDiscountAppliedWithAdditionalPrice;
        }

        public virtual Coupon Coupon
        {
            get { return this.coupon; }
            set { this.coupon = value; }
        }
        public virtual Decimal? TotalMoney
        {
            get { return this.totalMoney; }
            set { this.totalMoney = value; }
        }
        public virtual Decimal? TotalAmountAfterDiscountAppliedWithAdditionalPrice
        {
            get { return this.totalAmountAfterDiscountAppliedWithAdditionalPrice; }
            set { this.totalAmountAfterDiscountAppliedWithAdditionalPrice = value; }
        }
    }
}
