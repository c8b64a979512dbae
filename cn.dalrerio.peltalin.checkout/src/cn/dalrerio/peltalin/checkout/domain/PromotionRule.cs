/*
 * Holds the settings of one promotion rule, such as its type name, useType, the ForCustomer,
 * ForRShop and ForEShop flags, an optional start and end, a cron expression, exclusion and payment
 * method strings, a Modes list and CustomerLimitTimes. Nearly all members store and return values
 * with no checks. The behaviour lives in a shallow Clone and three predicates that classify the
 * rule by useType and type. PromotionCoupon creates one by default for each coupon and shares it
 * with its own shallow clones.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.vo;
namespace cn.dalrerio.peltalin.checkout.domain
{
	/// <summary>
	/// Marked Serializable, so renaming or retyping a field can affect stored or transferred
	/// copies.
	/// </summary>
	[Serializable]
	public class PromotionRule
	{
		private long uid;
		
		private string type;
		
		private long? userId;
		
		private string name;
		
		private int useType;
		
		private int? forCustomer;
		
		private int? forRShop;
		
		private int? forEShop;
		
		/// <summary>
		/// A plain bool, so it defaults to false when not set.
		/// </summary>
		private bool enjoyCustomerDiscount;
		
		/// <summary>
		/// Both ends are nullable; this class does not compare them with each other or with the
		/// current time.
		/// </summary>
		private DateTime? startDateTime;
		
		private DateTime? endDateTime;
		
		private string cronExpression;
		
		private string excludeDateTime;
		
		private string paymethods;

        /// <summary>
        /// Starts as an empty list so Modes can be enumerated on a new rule; the setter accepts any
        /// list, including null.
        /// </summary>
        private List<string> modes = new List<string>();
		
		/// <summary>
		/// Null is kept as null; no default limit is applied here.
		/// </summary>
		private int ? customerLimitTimes;

		public virtual long Uid
		{
			get
			{
				return this.uid;
			}
			set
			{
				this.uid = value;
			}
		}
		
		public virtual string Type
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}
		
		public virtual long? UserId
		{
			get
			{
				return this.userId;
			}
			set
			{
				this.userId = value;
			}
		}
		
		public virtual string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}
		
		public virtual int UseType
		{
			get
			{
				return this.useType;
			}
			set
			{
				this.useType = value;
			}
		}
		
		public virtual int? ForCustomer
		{
			get
			{
				return this.forCustomer;
			}
			set
			{
				this.forCustomer = value;
			}
		}
		
		public virtual int? ForRShop
		{
			get
			{
				return this.forRShop;
			}
			set
			{
				this.forRShop = value;
			}
		}
		
		public virtual int? ForEShop
		{
			get
			{
				return this.forEShop;
			}
			set
			{
				this.forEShop = value;
			}
		}
		
		public virtual bool EnjoyCustomerDiscount
		{
			get
			{
				return this.enjoyCustomerDiscount;
			}
			set
			{
				this.enjoyCustomerDiscount = value;
			}
		}
		
		public virtual DateTime? StartDateTime
		{
			get
			{
				return this.startDateTime;
			}
			set
			{
				this.startDateTime = value;
			}
		}
		
		public virtual DateTime? EndDateTime
		{
			get
			{
				return this.endDateTime;
			}
			set
			{
				this.endDateTime = value;
			}
		}
		
		public virtual string CronExpression
		{
			get
			{
				return this.cronExpression;
			}
			set
			{
				this.cronExpression = value;
			}
		}
		
		public virtual string ExcludeDateTime
		{
			get
			{
				return this.excludeDateTime;
			}
			set
			{
				this.excludeDateTime = value;
			}
		}
		
		public virtual string Paymethods
		{
			get
			{
				return this.paymethods;
			}
			set
			{
				this.paymethods = value;
			}
		}
		
		public virtual List<string> Modes
		{
			get
			{
				return this.modes;
			}
			set
			{
                this.modes = value;
			}
		}
		
		public virtual int? CustomerLimitTimes
		{
			get
			{
				return this.customerLimitTimes;
			}
			set
			{
				this.customerLimitTimes = value;
			}
		}
		
		/// <summary>
		/// The clone is shallow, so it shares the Modes list with the original.
		/// </summary>
		public PromotionRule Clone()
		{
			// Assigning a new list to Modes on the clone leaves the original's list alone, but
			// adding to the shared list changes both.
			return (PromotionRule) this.MemberwiseClone();
		}

        /// <summary>
        /// UseType 1 marks a rule activated by a coupon and 0 a rule activated as a promotion. Any
        /// other value satisfies neither check.
        /// </summary>
        public bool isInitByCoupon()
        {
            // The enum is cast to int and compared with the stored integer, so useType must hold
            // the enum's numeric value, not its name.
            return (int)PromotionUseType.COMMON_COUPON_USE == useType;
        }

        public bool isInitByPromotion()
        {
            return this.useType == (int)PromotionUseType.PROMOTION_USE;
        }

        /// <summary>
        /// A null type matches neither name and returns false.
        /// </summary>
        public bool isPrivilegeCard()
        {
            // The comparison is exact and case-sensitive against these two type names.
            return this.type == "PrivilegeCardDiscount" || this.type == "PrivilegeCardCashBack";
        }
    }
}
