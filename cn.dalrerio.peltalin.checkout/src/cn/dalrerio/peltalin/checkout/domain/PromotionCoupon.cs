/*
 * Describes one coupon definition: its date range, an optional time-of-day window, amount
 * requirements, a usage-limit amount and income settings. effective tests whether the coupon
 * applies at a given moment and basket total, running its checks in order and failing on the first
 * one that does not hold. isOpenUsageLimitAmount and isOpenIncome turn stored flag fields into
 * booleans. Clone makes a shallow copy, so the copy and the original share one PromotionRule
 * object.
 */
using System;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PromotionCoupon
    {
        private long uid;

        private int codeLength;

        private string name;

        private DateTime startDate;

        private DateTime endDate;

        private TimeSpan? avaliableBeginTime;

        private TimeSpan? avaliableEndTime;

        private string description;

        private int avaliableQuantity;

        private string couponTemplate;

        private int canUseJustInTime;

        /// <summary>
        /// effective compares this with YesOrNoEnum.NO; any other value turns the required-amount
        /// check on.
        /// </summary>
        private int printingRequireAmount;

        private decimal? requiredAmount;

        private int? printable;

        /// <summary>
        /// effective treats 0 as disabled; every other value passes that check.
        /// </summary>
        private int enable;

        /// <summary>
        /// Starts as a new PromotionRule, so the property is not null until something assigns null.
        /// </summary>
        private PromotionRule promotionRule = new PromotionRule();

        private int printingRequireCustomer;

        /// <summary>
        /// isOpenUsageLimitAmount treats only the value 1 as turning the limit on.
        /// </summary>
        private int usageLimitAmountType;

        private decimal? usageLimitAmount;

        /// <summary>
        /// isOpenIncome is true only when this equals 1; null or any other value gives false.
        /// </summary>
        private int? countAmountInUse;

        private decimal? couponIncomeValue;

        public virtual long Uid
        {
            get
            {
                return uid;
            }
            set { uid = value; }
        }

        public virtual decimal? CouponIncomeValue
        {
            get
            {
                return couponIncomeValue;
            }
            set { couponIncomeValue = value; }
        }

        public virtual int? CountAmountInUse
        {
            get
            {
                return countAmountInUse;
            }
            set { countAmountInUse = value; }
        }

        public virtual PromotionRule PromotionRule
        {
            get
            {
                return promotionRule;
            }
            set { promotionRule = value; }
        }

        public virtual int CodeLength
        {
            get
            {
                return codeLength;
            }
            set { codeLength = value; }
        }

        public virtual string Name
        {
            get
            {
                return name;
            }
            set { name = value; }
        }

        public virtual DateTime StartDate
        {
            get
            {
                return startDate;
            }
            set { startDate = value; }
        }

        public virtual DateTime EndDate
        {
            get
            {
                return endDate;
            }
            set { endDate = value; }
        }

        public virtual TimeSpan? AvaliableBeginTime
        {
            get
            {
                return avaliableBeginTime;
            }
            set { avaliableBeginTime = value; }
        }

        public virtual TimeSpan? AvaliableEndTime
        {
            get
            {
                return avaliableEndTime;
            }
            set { avaliableEndTime = value; }
        }

        public virtual string Description
        {
            get
            {
                return description;
            }
            set { description = value; }
        }

        public virtual int AvaliableQuantity
        {
            get
            {
                return avaliableQuantity;
            }
            set { avaliableQuantity = value; }
        }

        public virtual string CouponTemplate
        {
            get
            {
                return couponTemplate;
            }
            set { couponTemplate = value; }
        }

        public virtual int CanUseJustInTime
        {
            get
            {
                return canUseJustInTime;
            }
            set { canUseJustInTime = value; }
        }

        public virtual int PrintingRequireAmount
        {
            get
            {
                return printingRequireAmount;
            }
            set { printingRequireAmount = value; }
        }

        public virtual decimal? RequiredAmount
        {
            get
            {
                return requiredAmount;
            }
            set { requiredAmount = value; }
        }

        public virtual int? Printable
        {
            get
            {
                return printable;
            }
            set { printable = value; }
        }

        public virtual int Enable
        {
            get
            {
                return enable;
            }
            set { enable = value; }
        }

        public virtual int PrintingRequireCustomer
        {
            get
            {
                return printingRequireCustomer;
            }
            set { printingRequireCustomer = value; }
        }

        public virtual int UsageLimitAmountType
        {
            get
            {
                return usageLimitAmountType;
            }
            set { usageLimitAmountType = value; }
        }

        public virtual decimal? UsageLimitAmount
        {
            get
            {
                return usageLimitAmount;
            }
            set { usageLimitAmount = value; }
        }

        /// <summary>
        /// MemberwiseClone copies every field, but reference fields still point to the same
        /// objects, so a change to the clone's PromotionRule is seen through the original as well.
        /// </summary>
        public PromotionCoupon Clone()
        {
            return (PromotionCoupon)this.MemberwiseClone();
        }


        /// <summary>
        /// Either totalAmount or PrintingRequireAmount can switch off the amount check, but the
        /// enable, date and time-of-day checks always run.
        /// </summary>
        public bool effective(DateTime dateTime, decimal? totalAmount)
        {
            if (this.Enable == 0)
            {
                return false;
            }

            // StartDate and EndDate are compared with the full dateTime, time included, and both
            // bounds are inclusive. An EndDate at 00:00 therefore rejects 09:00 on that same day.
            if (dateTime < this.StartDate)
            {
                return false;
            }
            if (dateTime > this.EndDate)
            {
                return false;
            }

            // The time-of-day window is inclusive at both ends, and a null bound leaves that side
            // open. A window whose begin is later than its end, such as 22:00 to 02:00, rejects
            // every time of day, because one of the two checks always fails.
            if ((this.AvaliableBeginTime != null) && (this.AvaliableBeginTime > dateTime.TimeOfDay))
            {
                return false;
            }

            if ((this.AvaliableEndTime != null) && (this.AvaliableEndTime < dateTime.TimeOfDay))
            {
                return false;
            }

            // The amount check runs only when both totalAmount and PrintingRequireAmount are set.
            // It fails when RequiredAmount is strictly greater than totalAmount; a null
            // RequiredAmount counts as 0, so any non-negative total passes. For example, RequiredAmount
            // 100 with a total of 80 fails, and a total of 100 passes.
            if ((totalAmount != null) && (this.PrintingRequireAmount != (int)YesOrNoEnum.NO) && (this.RequiredAmount.GetValueOrDefault().CompareTo(totalAmount) > 0))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// All three conditions must hold: a positive uid, a type of 1, and a non-null amount. A
        /// coupon with uid 0 always gives false.
        /// </summary>
        public bool isOpenUsageLimitAmount()
        {
            return uid > 0 && usageLimitAmountType == 1 && usageLimitAmount != null;
        }

        public bool isOpenIncome()
        {
            return countAmountInUse == 1;
        }
    }
}
