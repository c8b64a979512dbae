/*
 * Records one line of discount analysis: which activity and rule gave a discount, how many times
 * it was used, and the original amount next to the discounted amount. The rule ids, user id and
 * card item id are nullable, because a line need not come from every kind of source.
 */
using System;
using cn.dalrerio.peltalin.checkout.data;
using PosCheckout.cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class DiscountAnalysis
    {

        private String activityName;

        private ActivityType activityType;

        private int? ruleUserId;

        private long? ruleUid;

        /// <summary>
        /// Null unless the discount is tied to a CustomerPrivilegeCardItem. It corresponds to that
        /// item's id field.
        /// </summary>
        private long? customerPrivilegeCardItemId;

        /// <summary>
        /// The counter and both amounts start at zero rather than null. An analysis that is never
        /// filled in therefore reads as zero uses and zero money.
        /// </summary>
        private int usedTimes = 0;

        private Decimal discountAmount = 0;

        private Decimal originalAmount = 0;

        public virtual Decimal OriginalAmount
        {
            get { return this.originalAmount; }
            set { this.originalAmount = value; }
        }
        public virtual Decimal DiscountAmount
        {
            get { return this.discountAmount; }
            set { this.discountAmount = value; }
        }
        public virtual int UsedTimes
        {
            get { return this.usedTimes; }
            set { this.usedTimes = value; }
        }


        public virtual long? RuleUid
        {
            get { return this.ruleUid; }
            set { this.ruleUid = value; }
        }

        public virtual int? RuleUserId
        {
            get { return this.ruleUserId; }
            set { this.ruleUserId = value; }
        }
        public virtual ActivityType ActivityType
        {
            get { return this.activityType; }
            set { this.activityType = value; }
        }

        public virtual String ActivityName
        {
            get { return this.activityName; }
            set { this.activityName = value; }
        }

        public virtual long? CustomerPrivilegeCardItemId
        {
            get
            {
                return customerPrivilegeCardItemId;
            }

            set
            {
                customerPrivilegeCardItemId = value;
            }
        }
    }
}
