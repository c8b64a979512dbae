/*
 * Holds one charge rule record as a plain data object derived from Entity. Every value goes
 * through a get/set pair or an auto-property with no validation, conversion or cross-field check,
 * so callers read back exactly what they set. The three identifiers userId, uid and
 * customerCategoryUid are non-nullable longs and read as 0 until set. Every other setting is
 * nullable and reads as null until assigned, so a caller can tell an unset setting from an
 * explicit zero.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncChargeRule : Entity
	{
		/// <summary>
		/// This is declared long, while the other entities here that have a userId hold it as int
		/// or int?. Copying it into one of those needs an explicit cast, and a value above
		/// 2,147,483,647 does not fit in an int, so an unchecked cast would wrap it.
		/// </summary>
		private long _userId;

		private long _uid;

		private long _customerCategoryUid;

		/// <summary>
		/// requireAmount and giftAmount are independent decimals. Nothing here compares them, ties
		/// one to the other or rejects a negative amount.
		/// </summary>
		private decimal? _requireAmount;

		/// <summary>
		/// chargeType and giftType are stored as raw ints. The setters accept any int or null, so
		/// no set of allowed codes is enforced here.
		/// </summary>
		private int? _chargeType;

		private long? _chargeShoppingCardRuleUid;

		private decimal? _giftAmount;

		private int? _giftType;

		private long? _giftShoppingCardRuleUid;

		/// <summary>
		/// startDate and expiredDate are both optional; nothing here requires that start
		/// comes before expiry.
		/// </summary>
		private DateTime? _startDate;

		private DateTime? _expiredDate;

		/// <summary>
		/// Because this is a nullable int, a reader has to handle null as well as every int value
		/// it gives a meaning to.
		/// </summary>
		private int? _enable;

		private int? _rewardType;

		/// <summary>
		/// rewardTimes and rewardCycle are stored separately with no link between them, and null
		/// here is distinct from 0.
		/// </summary>
		private int? _rewardTimes;

		private int? _rewardCycle;

		private decimal? _giftPoint;

		private long? _giftCouponUid;

		private long? _giftPassProductUid;

		private long? _upgradeCustomerCategoryUid;

		/// <summary>
		/// Only the limit value is held here; no counting of uses happens in this class.
		/// </summary>
		private int? _ruleUseTimesForOneCustomer;

		/// <summary>
		///客户消费赠送规则展示
		///</summary>
		private int? _showInRShop;


		/// <summary>
		/// These accessors are virtual, so a derived type can override them. The auto-properties at
		/// the end of the class are not virtual.
		/// </summary>
		public virtual long userId
		{
			get
			{
				return this._userId;
			}
			set
			{
				this._userId = value;
			}
		}


		public virtual long uid
		{
			get
			{
				return this._uid;
			}
			set
			{
				this._uid = value;
			}
		}


		public virtual long customerCategoryUid
		{
			get
			{
				return this._customerCategoryUid;
			}
			set
			{
				this._customerCategoryUid = value;
			}
		}


		public virtual decimal? requireAmount
		{
			get
			{
				return this._requireAmount;
			}
			set
			{
				this._requireAmount = value;
			}
		}


		public virtual int? chargeType
		{
			get
			{
				return this._chargeType;
			}
			set
			{
				this._chargeType = value;
			}
		}


		public virtual long? chargeShoppingCardRuleUid
		{
			get
			{
				return this._chargeShoppingCardRuleUid;
			}
			set
			{
				this._chargeShoppingCardRuleUid = value;
			}
		}


		public virtual decimal? giftAmount
		{
			get
			{
				return this._giftAmount;
			}
			set
			{
				this._giftAmount = value;
			}
		}


		public virtual int? giftType
		{
			get
			{
				return this._giftType;
			}
			set
			{
				this._giftType = value;
			}
		}


		public virtual long? giftShoppingCardRuleUid
		{
			get
			{
				return this._giftShoppingCardRuleUid;
			}
			set
			{
				this._giftShoppingCardRuleUid = value;
			}
		}


		public virtual DateTime? startDate
		{
			get
			{
				return this._startDate;
			}
			set
			{
				this._startDate = value;
			}
		}


		public virtual DateTime? expiredDate
		{
			get
			{
				return this._expiredDate;
			}
			set
			{
				this._expiredDate = value;
			}
		}


		public virtual int? enable
		{
			get
			{
				return this._enable;
			}
			set
			{
				this._enable = value;
			}
		}


		public virtual int? rewardType
		{
			get
			{
				return this._rewardType;
			}
			set
			{
				this._rewardType = value;
			}
		}


		public virtual int? rewardTimes
		{
			get
			{
				return this._rewardTimes;
			}
			set
			{
				this._rewardTimes = value;
			}
		}


		public virtual int? rewardCycle
		{
			get
			{
				return this._rewardCycle;
			}
			set
			{
				this._rewardCycle = value;
			}
		}


		public virtual decimal? giftPoint
		{
			get
			{
				return this._giftPoint;
			}
			set
			{
				this._giftPoint = value;
			}
		}


		public virtual long? giftCouponUid
		{
			get
			{
				return this._giftCouponUid;
			}
			set
			{
				this._giftCouponUid = value;
			}
		}


		public virtual long? giftPassProductUid
		{
			get
			{
				return this._giftPassProductUid;
			}
			set
			{
				this._giftPassProductUid = value;
			}
		}


		public virtual long? upgradeCustomerCategoryUid
		{
			get
			{
				return this._upgradeCustomerCategoryUid;
			}
			set
			{
				this._upgradeCustomerCategoryUid = value;
			}
		}


		public virtual int? ruleUseTimesForOneCustomer
		{
			get
			{
				return this._ruleUseTimesForOneCustomer;
			}
			set
			{
				this._ruleUseTimesForOneCustomer = value;
			}
		}

		public virtual int? showInRShop
		{
		    get
		    {
		        return this._showInRShop;
		    }
		    set
		    {
		        this._showInRShop = value;
		    }
		}

        /// <summary>
        ///自动充值cron表达式
        ///</summary>
        public string cronExpression { get; set; }

        /// <summary>
        ///自动充值限制规则
        ///</summary>
        public int? chargeLimitInPeriod { get; set; }

        /// <summary>
        ///消费后强制升级类型
        ///</summary>
        public int? forceUpgradeCustomerCategory { get; set; }

        /// <summary>
        ///规则名称
        ///</summary>
        public string ruleName { get; set; }
    }
}
