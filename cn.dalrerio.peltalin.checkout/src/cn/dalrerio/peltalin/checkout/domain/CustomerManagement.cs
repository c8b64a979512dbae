/*
 * Holds customer-day settings: a day type, one optional day, a comma-separated list of further
 * days, and a point multiple for those days. getAllCustomerDays merges the single day and the
 * parsed list into one list. The three boolean properties test the day type against 0, 1 and 2,
 * and a null type counts as day-of-month.
 */
using cn.dalrerio.peltalin.checkout.util;
using System;
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class CustomerManagement
    {
        private int? customerDayType;

        private int? customerDay;

        private decimal? customerDayPointMultiple;

        private string customerDays;

        public virtual int? CustomerDay { get { return customerDay; } set { customerDay = value; } }

        public virtual decimal? CustomerDayPointMultiple { get { return customerDayPointMultiple; } set { customerDayPointMultiple = value; } }

        public virtual int? CustomerDayType { get { return customerDayType; } set { customerDayType = value; } }

        public virtual string CustomerDays { get { return customerDays; } set { customerDays = value; } }

        /// <summary>
        /// Example: customerDay 5 with customerDays "10,20" returns [5, 10, 20]. Duplicates are
        /// kept and the order is the single day first, then the list as written.
        /// </summary>
        public virtual List<int> getAllCustomerDays()
        {
            var days = new List<int>();
            if (customerDay != null)
            {
                days.Add(customerDay.Value);
            }
            // A null or whitespace-only list is skipped. Otherwise each comma-separated piece goes
            // to int.Parse, which accepts spaces around a number but throws FormatException on an
            // empty piece, such as one left by a trailing comma in "1,2,".
            if (customerDays != null && customerDays.Trim().Length > 0)
            {
                foreach (var item in customerDays.Split(','))
                {
                    days.Add(int.Parse(item));
                }
            }
            return days;
        }

        public virtual bool DayOfMonthDayType
        {
            get
            {
                // A null type falls back to day-of-month; the other two flags return false for
                // null, so only this one is true then.
                return customerDayType != null ? NumberUtil.Equals(customerDayType, 0) : true;
            }
        }

        public virtual bool DayOfWeekhDayType
        {
            get
            {
                return customerDayType != null ? NumberUtil.Equals(customerDayType, 1) : false;
            }

        }

        public virtual bool DayOfTendayDayType
        {
            get
            {
                return customerDayType != null ? NumberUtil.Equals(customerDayType, 2) : false;
            }
        }
    }
}
