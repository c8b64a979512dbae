/*
 * Holds one entry of a privilege card: ids, a target rule uid, a type, an optional validity window
 * and an optional number of allowed uses. It also carries runtime state: the linked promotion
 * rule, the times used, and the discount money.
 */
using cn.dalrerio.peltalin.checkout.domain;
using System;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class CustomerPrivilegeCardItem
    {
        public long id { get; set; }

     public long uid { get; set; }
        public long targetRuleUid { get; set; }
        public int type { get; set; }
        public DateTime? avaliableStartTime { get; set; }
        public DateTime? avaliableEndTime { get; set; }
        public int? avaliableTimes { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. The value fields such as useTimes and
        /// discountMoney are copied, but promotionRule still points to the same PromotionRule
        /// object as in the source.
        /// </summary>
        public CustomerPrivilegeCardItem Clone()
        {
            return (CustomerPrivilegeCardItem)this.MemberwiseClone();
        }

        /**
         * 促销运行时信息
         */
        public PromotionRule promotionRule { get; set; }

        public int useTimes { get; set; }
        public decimal discountMoney { get; set; }
    }
}
