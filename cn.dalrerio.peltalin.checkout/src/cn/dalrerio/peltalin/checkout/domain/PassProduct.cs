/*
 * Holds one pass product as a plain object of settable properties, plus one calculation, getTimes,
 * which decides how many uses the pass counts for under a given DiscountContext. When the
 * context's PassProductCalMethod is 0, getTimes returns Times unchanged. Otherwise, a Times of
 * int.MaxValue is treated as having no count limit, and the count is taken from the time limit
 * instead. TimeLimitType chooses between Times itself, DurationInDays, or the whole days between
 * LimitBeginDateTime and LimitEndDateTime. Items starts as an empty list.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PassProduct
    {
        private long _uid;

        private string _description;

        private long? _productUid;

        /// <summary>
        /// getTimes reads int.MaxValue here as having no count limit, and then looks at the
        /// time-limit fields instead.
        /// </summary>
        private int _times;

        private decimal? _price;

        private int _enable;

        private int _totalAvailableTimes;

        private int _availableTimes;

        private long _customerPassProductUid;

        private long? _promotionRuleUid;

        private int _usageLimitType;

        private decimal? _actualPrice;

        private int _timeLimitType;

        /// <summary>
        /// The begin and end dates are read only by getTimes, when TimeLimitType is neither 0 nor
        /// 1; both must then be set.
        /// </summary>
        private DateTime? _limitBeginDateTime;

        private DateTime? _limitEndDateTime;

        /// <summary>
        /// getTimes reads this when TimeLimitType is 1; it must then be non-null.
        /// </summary>
        private int? _durationInDays;

        /// <summary>
        /// Starts as an empty list, so Items is not null unless the setter assigns null.
        /// </summary>
        private List<PassProductItem> _items = new List<PassProductItem>();

        public virtual long Uid
        {
            get
            {
                return _uid;
            }
            set { _uid = value; }
        }

        public virtual string Description
        {
            get
            {
                return _description;
            }
            set { _description = value; }
        }

        public virtual long? ProductUid
        {
            get
            {
                return _productUid;
            }
            set { _productUid = value; }
        }

        public virtual int Times
        {
            get
            {
                return _times;
            }
            set { _times = value; }
        }

        public virtual decimal? Price
        {
            get
            {
                return _price;
            }
            set { _price = value; }
        }

        public virtual int Enable
        {
            get
            {
                return _enable;
            }
            set { _enable = value; }
        }

        public virtual int AvailableTimes
        {
            get
            {
                return _availableTimes;
            }
            set { _availableTimes = value; }
        }

        public virtual int TotalAvailableTimes
        {
            get
            {
                return _totalAvailableTimes;
            }
            set { _totalAvailableTimes = value; }
        }


        public virtual long CustomerPassProductUid
        {
            get
            {
                return _customerPassProductUid;
            }
            set { _customerPassProductUid = value; }
        }

        public virtual long? PromotionRuleUid
        {
            get
            {
                return _promotionRuleUid;
            }
            set { _promotionRuleUid = value; }
        }

        public virtual int UsageLimitType
        {
            get
            {
                return _usageLimitType;
            }
            set { _usageLimitType = value; }
        }

        public virtual decimal? ActualPrice
        {
            get
            {
                return _actualPrice;
            }
            set { _actualPrice = value; }
        }

        public virtual int TimeLimitType
        {
            get
            {
                return _timeLimitType;
            }
            set { _timeLimitType = value; }
        }

        public virtual DateTime? LimitBeginDateTime
        {
            get
            {
                return _limitBeginDateTime;
            }
            set { _limitBeginDateTime = value; }
        }

        public virtual DateTime? LimitEndDateTime
        {
            get
            {
                return _limitEndDateTime;
            }
            set { _limitEndDateTime = value; }
        }

        public virtual int? DurationInDays
        {
            get
            {
                return _durationInDays;
            }
            set { _durationInDays = value; }
        }

        public virtual List<PassProductItem> Items
        {
            get
            {
                return _items;
            }
            set { _items = value; }
        }

        /// <summary>
        /// Every branch overwrites the starting value, so int.MaxValue is returned only when the
        /// chosen source itself holds it. Any PassProductCalMethod other than 0 takes the
        /// time-limit path.
        /// </summary>
        public int getTimes(DiscountContext context)
        {
            int times = int.MaxValue;

            if (context.PassProductCalMethod == 0)
            {
                times = this.Times;
            }
            else
            {
                // A finite Times always wins over the time limit; the time limit applies only when
                // Times is int.MaxValue.
                if (int.MaxValue == this.Times)
                {
                    if (TimeLimitType == 0)
                    {
                        // TimeLimitType 0 keeps the int.MaxValue count.
                        times = this.Times;
                    }
                    else if (TimeLimitType == 1)
                    {
                        // This throws InvalidOperationException when DurationInDays is null.
                        times = this.DurationInDays.Value;
                    }
                    else
                    {
                        // TimeSpan.Days keeps only whole days and drops the remainder: begin 00:00
                        // on one day and end 12:00 two days later gives 2. An end before the begin
                        // gives a negative count. A null date throws. Every TimeLimitType other
                        // than 0 and 1 lands here.
                        times = (this.LimitEndDateTime.Value.Subtract(this.LimitBeginDateTime.Value)).Days;
                    }
                }
                else
                {
                    times = this.Times;
                }
            }

            return times;
        }
    }
}
