/*
 * Describes one cash coupon found in the discount credential: its code, an optional expiry, the
 * uid of the rule it belongs to, and a slot for that rule's object.
 * DiscountConfiguration.getUsedCashCouponDiscountMoneys matches coupons to a configuration by
 * CashCouponRuleUid. It also uses each instance as a dictionary key, and because the class does
 * not override equality, two objects with the same code are separate keys.
 */
using System;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.domain;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class CashCoupon
    {

        /// <summary>
        /// Starts at 0. It is set independently of CashCouponRule, so nothing here keeps the uid
        /// and the rule object in step.
        /// </summary>
        private long cashCouponRuleUid = 0;

        private String code;

        private DateTime? expiredDate;

        private CashCouponRule cashCouponRule;

        public virtual long CashCouponRuleUid
        {
            get { return this.cashCouponRuleUid; }
            set { this.cashCouponRuleUid = value; }
        }

        public virtual CashCouponRule CashCouponRule
        {
            get { return this.cashCouponRule; }
            set { this.cashCouponRule = value; }
        }

        public virtual String Code
        {
            get { return this.code; }
            set { this.code = value; }
        }
        public virtual DateTime? ExpiredDate
        {
            get { return this.expiredDate; }
            set { this.expiredDate = value; }
        }
    }
}
