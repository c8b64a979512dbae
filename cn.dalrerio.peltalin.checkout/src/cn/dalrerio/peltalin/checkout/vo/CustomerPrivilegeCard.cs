/*
 * Holds a customer's privilege card: its uid, the rule uid, an optional validity window, the
 * original and buy prices, and its items. It also carries whether the card is used and the
 * discount money applied with it.
 */
using cn.dalrerio.peltalin.checkout.domain;
using System;
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class CustomerPrivilegeCard
    {
        public long uid { get; set; }
        public long cardRuleUid { get; set; }
        public DateTime? avaliableStartTime { get; set; }
        public DateTime? avaliableEndTime { get; set; }

        public decimal? originalPrice { get; set; }
       public decimal? buyPrice { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until assigned.
        /// </summary>
        public List<CustomerPrivilegeCardItem> items { get; set; }

        public bool isUsed { get; set; }

        public decimal discountMoney { get; set; }
    }
}
