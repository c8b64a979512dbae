/*
 * Describes one rule for exchanging points, money or both for a gift. It holds the gift's type,
 * owner id, uid and quantity, the points and amount required, overall and per-person limits, the
 * count already exchanged, timestamps, an enable flag, and a list of rule items. Clone copies the
 * rule shallowly, so the items list is shared with the copy.
 */
using System;
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class CustomerPointExchangeRule
    {
        private long uid;

        private int giftType;

        private int giftUserId;

        private long giftUid;

        private decimal giftQuantity;

        private decimal? amountToExchange;

        private decimal? pointToExchange;

        private int? maxQuantity;

        private int? exchangedQuantity;

        private int? exchangePersonLimit;

        private DateTime createdDateTime;

        private DateTime? updateDateTime;

        private int enable;

        /// <summary>
        /// Starts empty so items can be added without a null check; the Items setter may replace it
        /// with another list or null.
        /// </summary>
        private List<CustomerPointExchangeRuleItem> items = new List<CustomerPointExchangeRuleItem>();

        public virtual List<CustomerPointExchangeRuleItem> Items { get { return items; } set { items = value; } }

        public virtual int Enable { get { return enable; } set { enable = value; } }

        public virtual DateTime? UpdateDateTime { get { return updateDateTime; } set { updateDateTime = value; } }

        public virtual DateTime CreatedDateTime { get { return createdDateTime; } set { createdDateTime = value; } }

        public virtual int? ExchangePersonLimit { get { return exchangePersonLimit; } set { exchangePersonLimit = value; } }

        public virtual int? ExchangedQuantity { get { return exchangedQuantity; } set { exchangedQuantity = value; } }

        public virtual int? MaxQuantity { get { return maxQuantity; } set { maxQuantity = value; } }

        public virtual int GiftUserId { get { return giftUserId; } set { giftUserId = value; } }

        public virtual int GiftType { get { return giftType; } set { giftType = value; } }

        public virtual decimal? PointToExchange { get { return pointToExchange; } set { pointToExchange = value; } }

        public virtual decimal? AmountToExchange { get { return amountToExchange; } set { amountToExchange = value; } }

        public virtual decimal GiftQuantity { get { return giftQuantity; } set { giftQuantity = value; } }

        public virtual long Uid { get { return uid; } set { uid = value; } }

        public virtual long GiftUid { get { return giftUid; } set { giftUid = value; } }

        /// <summary>
        /// MemberwiseClone copies the reference to items, not the list, so adding or removing items
        /// through the clone also changes the original's Items. The scalar fields are independent
        /// copies.
        /// </summary>
        public CustomerPointExchangeRule Clone()
        {
            return (CustomerPointExchangeRule)this.MemberwiseClone();
        }
    }
}
