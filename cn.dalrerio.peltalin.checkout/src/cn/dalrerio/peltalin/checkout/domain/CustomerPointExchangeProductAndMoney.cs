/*
 * Describes one product that can be exchanged for points plus money. It holds the points and money
 * required, the quantity already exchanged, a nullable date-time window, the uid of the owning
 * exchange rule, and the customer categories the offer applies to. Nothing here checks the window
 * or the categories; callers read them.
 */
using System;
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class CustomerPointExchangeProductAndMoney
    {
        private long productUid;

        private decimal? exchangedQuantity;

        private decimal? requirePoint;

        private decimal? requireMoney;

        private DateTime? beginDateTime;

        private DateTime? endDateTime;

        private long pointExchangeRuleUid;

        /// <summary>
        /// Starts as an empty list so callers can add category uids at once. The setter can replace
        /// the list with any list, including null, and the uids are nullable.
        /// </summary>
        private IList<long?> customerCategoryUids = new List<long?>();

        public virtual long ProductUid { get { return productUid; } set { productUid = value; } }

        public virtual decimal? ExchangedQuantity { get { return exchangedQuantity; } set { exchangedQuantity = value; } }

        public virtual decimal? RequirePoint { get { return requirePoint; } set { requirePoint = value; } }

        public virtual decimal? RequireMoney { get { return requireMoney; } set { requireMoney = value; } }

        public virtual DateTime? BeginDateTime { get { return beginDateTime; } set { beginDateTime = value; } }

        public virtual DateTime? EndDateTime { get { return endDateTime; } set { endDateTime = value; } }

        public virtual long PointExchangeRuleUid { get { return pointExchangeRuleUid; } set { pointExchangeRuleUid = value; } }

        public virtual IList<long?> CustomerCategoryUids { get { return customerCategoryUids; } set { customerCategoryUids = value; } }
    }
}
