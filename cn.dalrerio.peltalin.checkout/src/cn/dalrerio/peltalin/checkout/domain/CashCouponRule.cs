/*
 * Holds one cash coupon rule as mutable properties: an id, an enable flag, a name, two pairs of
 * nullable date-times, a description, a stackable quantity, a nullable link to a product selection
 * rule, and a cash amount. No property checks or converts its value, and no rule is applied here.
 * Clone gives a shallow copy of the whole rule.
 */
using System;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class CashCouponRule
    {
        private long uid;

        private int? enable;

        private string name;

        private DateTime? startDatetime;

        private DateTime? endDatetime;

        private DateTime? availableBeginTime;

        private DateTime? availableEndTime;

        private string description;

        private int? stackableQuantity;

        private long? promotionProductSelectionRuleUid;

        private decimal? cashAmount;

        public virtual long Uid { get { return uid; } set { uid = value; } }

        public virtual string Name { get { return name; } set { name = value; } }

        public virtual DateTime? StartDatetime { get { return startDatetime; } set { startDatetime = value; } }

        public virtual DateTime? EndDatetime { get { return endDatetime; } set { endDatetime = value; } }

        public virtual DateTime? AvailableBeginTime { get { return availableBeginTime; } set { availableBeginTime = value; } }

        public virtual DateTime? AvailableEndTime { get { return availableEndTime; } set { availableEndTime = value; } }

        public virtual string Description { get { return description; } set { description = value; } }

        public virtual int? StackableQuantity { get { return stackableQuantity; } set { stackableQuantity = value; } }

        /// <summary>
        /// The selection rule is held only by its uid, and a null value means no selection rule is
        /// linked.
        /// </summary>
        public virtual long? PromotionProductSelectionRuleUid { get { return promotionProductSelectionRuleUid; } set { promotionProductSelectionRuleUid = value; } }

        public virtual int? Enable { get { return enable; } set { enable = value; } }

        public virtual decimal? CashAmount { get { return cashAmount; } set { cashAmount = value; } }

        /// <summary>
        /// MemberwiseClone copies each field; every field here is a value type, a nullable value
        /// type or an immutable string, so changing the copy's properties never changes the
        /// original.
        /// </summary>
        public CashCouponRule Clone()
        {
            return (CashCouponRule)this.MemberwiseClone();
        }
    }
}
