/*
 * Stores a named list of promotion rule keys; nothing here checks the keys or removes duplicates.
 */
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.domain
{
    /**
     * Hibernate mapping for promotion_stackable_rule
     */
    public class PromotionStackableRule
    {
        private long uid;

        private string name;

        /// <summary>
        /// Starts empty so callers can add keys without creating the list; the setter replaces it
        /// and accepts null.
        /// </summary>
        private System.Collections.Generic.List<long> promotionRuleUids = new List<long>();

        public virtual long Uid
        {
            get { return uid; }
            set { uid = value; }
        }

        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        public virtual List<long> PromotionRuleUids
        {
            get { return promotionRuleUids; }
            set { promotionRuleUids = value; }
        }
    }
}
