/*
 * Multiplies a base point count by the largest of four rates: the category's normal multiple, the
 * customer-day multiple, the festival multiple and the birthday multiple. Each rate falls back to
 * one when its data is missing or does not apply, and the comparison starts at one, so the applied
 * rate is never below one. Customer management and festival rules are cached on the instance. The
 * category point rule is fetched from the data provider on each access of the normal and birthday
 * rates.
 */
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;
using System;
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.discount
{
    public class CustomerPointRewardRule
    {
        private DiscountResult discountResult;

        private CustomerManagement customerManagement;

        /// <summary>
        /// Festival rules for the user, loaded on first use by FestivalDayMultiplyRate and reused
        /// afterwards.
        /// </summary>
        internal IList<CustomerCategoryFestivalPointRule> customerCategoryFestivalPointRules;

        public CustomerPointRewardRule(DiscountResult discountResult)
        {
            this.discountResult = discountResult;
        }

        private Customer Customer
        {
            get
            {
                return discountResult.DiscountContext.Customer;
            }
        }



        /// <summary>
        /// Null or zero base points return 0. For example, base 25 with rates 1.5, 2, 1 and 3 uses
        /// 3 and returns 75.
        /// </summary>
        public virtual decimal? calculatePoint(decimal? gainPoint)
        {
            if (!gainPoint.HasValue)
            {
                return 0m;
            }
            if (gainPoint.GetValueOrDefault().CompareTo(decimal.Zero) == 0)
            {
                return 0m;
            }
            decimal? rate = decimal.One;
            decimal? candidateRate = this.CustomerCategoryNormalMultiplyRate;
            // A comparison with a null candidate is false, so a null rate keeps the current one.
            rate = (rate < candidateRate) ? candidateRate : rate;
            candidateRate = this.CustomerDayMultiplyRate;
            rate = (rate < candidateRate) ? candidateRate : rate;
            candidateRate = this.FestivalDayMultiplyRate;
            rate = (rate < candidateRate) ? candidateRate : rate;
            candidateRate = this.CustomerCategoryBirthDayMultiplyRate;
            rate = (rate < candidateRate) ? candidateRate : rate;
            decimal? point = gainPoint * rate;
            return NumberUtil.roundKeepTwoDecimalPlaces(point);
        }

        /// <summary>
        /// Returns BirthdayMultiple on the birthday itself when DayRange is missing or 0, or for
        /// the whole birth month when DayRange is 1. Any other DayRange, an empty birthday, a
        /// missing or non-positive category, or a missing multiple gives one.
        /// </summary>
        private decimal? CustomerCategoryBirthDayMultiplyRate
        {
            get
            {
                string birthday = ((Customer.Birthday == null) ? "" : Customer.Birthday.Trim());
                if (birthday.Length == 0)
                {
                    return decimal.One;
                }
                long? customerCategoryUid = Customer.CustomerCategoryUid;
                if (!customerCategoryUid.HasValue || customerCategoryUid <= 0)
                {
                    return decimal.One;
                }
                CustomerCategoryPointRule customerCategoryPointRule = DataProviderManager.DataProvider.getCustomerCategoryPointRule(discountResult.DiscountContext.UserId, customerCategoryUid.GetValueOrDefault());
                if (customerCategoryPointRule == null || !customerCategoryPointRule.BirthdayMultiple.HasValue)
                {
                    return decimal.One;
                }
                int? dayRange = customerCategoryPointRule.DayRange;
                if (!dayRange.HasValue || dayRange.GetValueOrDefault() == 0)
                {
                    // Both strings are compared from index 5, which in yyyy-MM-dd form drops the
                    // year and leaves MM-dd, so any birth year matches.
                    string discountDay = discountResult.DiscountContext.DiscountDate.ToString("yyyy-MM-dd");
                    if (birthday.Substring(5).Equals(discountDay.Substring(5), StringComparison.CurrentCultureIgnoreCase))
                    {
                        return customerCategoryPointRule.BirthdayMultiple;
                    }
                }
                else
                {
                    dayRange = customerCategoryPointRule.DayRange;
                    if ((dayRange.GetValueOrDefault() == 1) & dayRange.HasValue)
                    {
                        string discountDay = discountResult.DiscountContext.DiscountDate.ToString("yyyy-MM-dd");
                        // Two characters from index 5 are the month only, so every day of the
                        // birth month matches.
                        if (birthday.Substring(5, 2).Equals(discountDay.Substring(5, 2), StringComparison.CurrentCultureIgnoreCase))
                        {
                            return customerCategoryPointRule.BirthdayMultiple;
                        }
                    }
                }
                return decimal.One;
            }
        }

        /// <summary>
        /// Returns CustomerDayPointMultiple when today's day number is one of the configured
        /// customer days, or one when no multiple is set. Missing management or an empty day list
        /// gives one.
        /// </summary>
        private decimal? CustomerDayMultiplyRate
        {
            get
            {
                if (customerManagement == null)
                {
                    customerManagement = DataProviderManager.DataProvider.getCustomerManagement(discountResult.DiscountContext.UserId);
                }
                if (customerManagement == null)
                {
                    return decimal.One;
                }
                List<int> allCustomerDays = customerManagement.getAllCustomerDays();
                if (allCustomerDays.Count <= 0)
                {
                    return decimal.One;
                }
                DateTime discountDate = discountResult.DiscountContext.DiscountDate;
                int day;
                if (customerManagement.DayOfWeekhDayType)
                {
                    // DayOfWeek counts Sunday as 0, so it is remapped to 7 to give a
                    // Monday-to-Sunday range of 1 to 7.
                    day = (int)discountDate.DayOfWeek;
                    if (day == 0)
                    {
                        day = 7;
                    }
                }
                else if (customerManagement.DayOfTendayDayType)
                {
                    day = discountDate.Day;
                    // Tenday numbering takes the last digit of the day: the 1st, 11th, 21st and
                    // 31st all give 1, and the 10th, 20th and 30th give 0.
                    day %= 10;
                }
                else
                {
                    day = discountDate.Day;
                }
                if (allCustomerDays.Contains(day))
                {
                    decimal? multiple = customerManagement.CustomerDayPointMultiple;
                    return multiple ?? decimal.One;
                }
                return decimal.One;
            }
        }

        /// <summary>
        /// A missing category uid is looked up as 0. The rule's NomalMultiple is returned as
        /// stored, and calculatePoint ignores it when it is below one.
        /// </summary>
        private decimal? CustomerCategoryNormalMultiplyRate
        {
            get
            {
                long? customerCategoryUid = Customer.CustomerCategoryUid;
                CustomerCategoryPointRule customerCategoryPointRule = DataProviderManager.DataProvider.getCustomerCategoryPointRule(discountResult.DiscountContext.UserId, customerCategoryUid.GetValueOrDefault());
                if (customerCategoryPointRule != null && customerCategoryPointRule.NomalMultiple.HasValue)
                {
                    return customerCategoryPointRule.NomalMultiple;
                }
                return decimal.One;
            }
        }

        /// <summary>
        /// Returns the highest Multiple among festival rules for the customer's category whose
        /// BeginDate to EndDate range, inclusive at both ends, covers the discount date. It gives
        /// one for no customer, a Uid of 0, no rules or a missing category.
        /// </summary>
        private decimal? FestivalDayMultiplyRate
        {
            get
            {
                decimal? rate = decimal.One;
                if (Customer == null || Customer.Uid == 0)
                {
                    return rate;
                }
                if (customerCategoryFestivalPointRules == null)
                {
                    customerCategoryFestivalPointRules = DataProviderManager.DataProvider.getCustomerCategoryFestivalPointRules(discountResult.DiscountContext.UserId);
                }
                if (customerCategoryFestivalPointRules.Count == 0)
                {
                    return rate;
                }
                long? customerCategoryUid = Customer.CustomerCategoryUid;
                if (!customerCategoryUid.HasValue || customerCategoryUid <= 0)
                {
                    return rate;
                }
                DateTime discountDate = discountResult.DiscountContext.DiscountDate;
                foreach (CustomerCategoryFestivalPointRule item in customerCategoryFestivalPointRules)
                {
                    if (!NumberUtil.Equals(item.CategoryUid, customerCategoryUid))
                    {
                        continue;
                    }
                    decimal? multiple = item.Multiple;
                    if (multiple.HasValue && !(discountDate < item.BeginDate) && !(discountDate > item.EndDate))
                    {
                        rate = (rate < multiple) ? multiple : rate;
                    }
                }
                return rate;
            }
        }
    }
}
