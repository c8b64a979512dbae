/*
 * Describes one pass product as a data object derived from Entity: price, number of uses, validity
 * window, usage limits, and display and source settings, each held in its own storage. No property
 * computes anything or checks another. For example, limitBeginDateTime, limitEndDateTime and
 * durationInDays are stored side by side with nothing derived between them. Most values are
 * nullable, but timeLimitType is a plain int and reads as 0 until set, while timeLimitable beside
 * it reads as null.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 通票实体类
    /// </summary>
	public class SyncPassProduct : Entity
	{
		private long? _uid;

		private int? _userId;

		private string _description;

		private int? _passProductType;

		/// <summary>
		/// promotionRuleUserId and promotionRuleUid are stored separately, and nothing here checks
		/// that both are set together.
		/// </summary>
		private int? _promotionRuleUserId;

		private long? _productUid;

		private long? _promotionRuleUid;

		/// <summary>
		/// times and usageLimitTimes are independent counts, and neither is decremented in this
		/// class.
		/// </summary>
		private int? _times;

		/// <summary>
		/// Null means no price has been set, which differs from a price of 0.
		/// </summary>
		private decimal? _price;

		private int? _enable;

		private int? _timeLimitable;

		/// <summary>
		/// This is non-nullable, so it reads as 0 before assignment even when timeLimitable is
		/// still null.
		/// </summary>
		private int _timeLimitType;

		/// <summary>
		/// No ordering is enforced between the begin and end times. A begin time later than the end
		/// time is stored as given.
		/// </summary>
		private DateTime? _limitBeginDateTime;

		private DateTime? _limitEndDateTime;

		private int? _durationInDays;

		/// <summary>
		/// usageLimitType is a short?, so it holds -32,768 to 32,767 or null, and an int assigned
		/// to it needs a cast.
		/// </summary>
		private short? _usageLimitType;

		private int? _usageLimitTimes;

		private int? _showInRShop;

		private int? _usageLimitInCreated;

		private int? _sourceType;

		private int? _timeCustomizable;

		private string _instructions;

		private short? _setTimeBySell;


		/// <summary>
		/// imgUrl and durationActivateMode are auto-properties and are not virtual, unlike the
		/// field-backed properties below them.
		/// </summary>
		public string imgUrl { get; set; }


		public short? durationActivateMode { get; set; }


		public virtual long? uid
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


		public virtual int? userId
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


		public virtual int? passProductType
		{
			get
			{
				return this._passProductType;
			}
			set
			{
				this._passProductType = value;
			}
		}


		public virtual string description
		{
			get
			{
				return this._description;
			}
			set
			{
				this._description = value;
			}
		}


		public virtual int? promotionRuleUserId
		{
			get
			{
				return this._promotionRuleUserId;
			}
			set
			{
				this._promotionRuleUserId = value;
			}
		}


		public virtual long? productUid
		{
			get
			{
				return this._productUid;
			}
			set
			{
				this._productUid = value;
			}
		}


		public virtual long? promotionRuleUid
		{
			get
			{
				return this._promotionRuleUid;
			}
			set
			{
				this._promotionRuleUid = value;
			}
		}


		public virtual int? times
		{
			get
			{
				return this._times;
			}
			set
			{
				this._times = value;
			}
		}


		public virtual decimal? price
		{
			get
			{
				return this._price;
			}
			set
			{
				this._price = value;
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


		public virtual int? timeLimitable
		{
			get
			{
				return this._timeLimitable;
			}
			set
			{
				this._timeLimitable = value;
			}
		}


		public virtual int timeLimitType
		{
			get
			{
				return this._timeLimitType;
			}
			set
			{
				this._timeLimitType = value;
			}
		}


		public virtual DateTime? limitBeginDateTime
		{
			get
			{
				return this._limitBeginDateTime;
			}
			set
			{
				this._limitBeginDateTime = value;
			}
		}


		public virtual DateTime? limitEndDateTime
		{
			get
			{
				return this._limitEndDateTime;
			}
			set
			{
				this._limitEndDateTime = value;
			}
		}


		public virtual int? durationInDays
		{
			get
			{
				return this._durationInDays;
			}
			set
			{
				this._durationInDays = value;
			}
		}


		public virtual short? usageLimitType
		{
			get
			{
				return this._usageLimitType;
			}
			set
			{
				this._usageLimitType = value;
			}
		}


		public virtual int? usageLimitTimes
		{
			get
			{
				return this._usageLimitTimes;
			}
			set
			{
				this._usageLimitTimes = value;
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


		public virtual int? usageLimitInCreated
		{
			get
			{
				return this._usageLimitInCreated;
			}
			set
			{
				this._usageLimitInCreated = value;
			}
		}


		public virtual int? sourceType
		{
			get
			{
				return this._sourceType;
			}
			set
			{
				this._sourceType = value;
			}
		}


		public virtual int? timeCustomizable
		{
			get
			{
				return this._timeCustomizable;
			}
			set
			{
				this._timeCustomizable = value;
			}
		}


		public virtual string instructions
		{
			get
			{
				return this._instructions;
			}
			set
			{
				this._instructions = value;
			}
		}


		/// <summary>
		/// This is not virtual, so a derived type cannot override it the way it can override the
		/// properties above.
		/// </summary>
		public short? setTimeBySell
		{
			get
			{
				return this._setTimeBySell;
			}
			set
			{
				this._setTimeBySell = value;
			}
		}
	}
}
