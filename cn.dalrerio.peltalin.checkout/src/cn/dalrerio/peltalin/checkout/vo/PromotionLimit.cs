/*
 * Records how many times in total a customer has used one promotion rule, keyed by that rule's
 * uid. Both values start at zero, and the class is Serializable.
 */
using System;
using cn.dalrerio.peltalin.checkout.data;

namespace cn.dalrerio.peltalin.checkout.vo
{
    [Serializable]
    public class PromotionLimit
    {

        /**
         * 促销规则uid
         */
        private long promotionRuleUid = 0;

        /**
         * 所有使用的总次数
         */
        private int customerTotalTimes = 0;

        public virtual long PromotionRuleUid
        {
            get { return this.promotionRuleUid; }
            set { this.promotionRuleUid = value; }
        }

        /// <summary>
        /// Starts at 0 and changes only through the setter. Nothing here checks this count against
        /// any limit.
        /// </summary>
        public virtual int CustomerTotalTimes
        {
            get { return this.customerTotalTimes; }
            set { this.customerTotalTimes = value; }
        }
    }
}
