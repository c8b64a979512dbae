/*
 * Plain data holder that pairs a customer category uid with a nullable point multiple and a begin
 * and end date. Neither date is nullable, so an unset date reads as DateTime.MinValue; nothing
 * here checks that the dates are in order.
 */
using System;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class CustomerCategoryFestivalPointRule
    {
        private long categoryUid;

        private decimal? multiple;

        private DateTime beginDate;

        private DateTime endDate;

        public virtual long CategoryUid { get { return categoryUid; } set { categoryUid = value; } }

        public virtual decimal? Multiple { get { return multiple; } set { multiple = value; } }

        public virtual DateTime BeginDate { get { return beginDate; } set { beginDate = value; } }

        public virtual DateTime EndDate { get { return endDate; } set { endDate = value; } }
    }
}
