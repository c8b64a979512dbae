/*
 * Carries per-customer state for a checkout as plain properties that store and return their fields
 * without checks or conversion. The nullable and reference fields start unset. The uid starts at
 * 0, the category point flag at 1 and the discount flag at true, so a default-constructed customer
 * reports discounts enabled.
 */
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class Customer
    {
        private string customerNumber;
        private long uid = 0;

        /// <summary>
        /// 本次可用的积分
        /// </summary>
        private decimal? point;

        /// <summary>
        /// An int flag rather than a bool, defaulting to 1; any value a caller sets is stored as
        /// given, with no range check.
        /// </summary>
        private int customerCategoryIsPoint = 1;
        private long? customerCategoryUid;
        /// <summary>
        /// Kept as raw text; nothing here parses or validates its format.
        /// </summary>
        private string birthday;

        /// <summary>
        /// True by default, so a new customer reports discounts enabled until the setter clears it.
        /// </summary>
        private bool enableDiscount = true;

        public virtual string CustomerNumber
        {
            set
            {
                customerNumber = value;
            }
            get
            {
                return customerNumber;
            }
        }

        public virtual long Uid
        {
            set
            {
                this.uid = value;
            }
            get
            {
                return uid;
            }
        }

        /// <summary>
        /// 获取可用积分
        /// </summary>
        public virtual decimal? Point
        {
            set
            {
                this.point = value;
            }
            get
            {
                return point;
            }
        }

        public virtual int CustomerCategoryIsPoint
        {
            set
            {
                customerCategoryIsPoint = value;
            }
            get
            {
                return customerCategoryIsPoint;
            }
        }
        public virtual string Birthday
        {
            set
            {
                this.birthday = value;
            }
            get
            {
                return birthday;
            }
        }

        public virtual long? CustomerCategoryUid
        {
            set
            {
                this.customerCategoryUid = value;
            }
            get
            {
                return customerCategoryUid;
            }
        }

        public virtual bool EnableDiscount
        {
            set
            {
                this.enableDiscount = value;
            }
            get
            {
                return this.enableDiscount;
            }
        }

        /// <summary>
        /// Has no initial value, so CustomerPassProductUsages returns null until it is set, and
        /// callers that enumerate it need a null check.
        /// </summary>
        private IEnumerable<CustomerPassProductUsage> customerPassProductUsages;
        public virtual IEnumerable<CustomerPassProductUsage> CustomerPassProductUsages
        {
            set
            {
                this.customerPassProductUsages = value;
            }
            get
            {
                return this.customerPassProductUsages;
            }
        }
    }
}
