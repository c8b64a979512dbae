/*
 * Carries one customer record as a data object derived from Entity, with each property a straight
 * get/set over its own backing field and no checks. Every value field is nullable, so an unset
 * value reads as null rather than 0. The creation date and the birthday are kept as strings with
 * no format enforced. Alongside them sit a DateTime? expiryDate and separate short-typed birth and
 * lunar date parts, and nothing here keeps those parts consistent with the birthday string.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 客户实体类
    /// </summary>
	public class SyncCustomer : Entity
	{
		private long? _uid;

		/// <summary>
		/// userId here is int?, narrower than the long userId in SyncChargeRule, so a value copied
		/// from there needs an explicit cast.
		/// </summary>
		private int? _userId;

		private long? _customerCategoryUid;

		private string _number;

		private string _name;

		/// <summary>
		/// point, discount and money are independent nullable decimals. Nothing here keeps money
		/// non-negative or discount within any range.
		/// </summary>
		private decimal? _point;

		private decimal? _discount;

		private decimal? _money;

		private string _tel;

		/// <summary>
		/// This is a plain string, so any text or null is accepted, and ordering by it compares
		/// characters, not dates.
		/// </summary>
		private string _birthday;

		private string _qq;

		private string _email;

		private string _address;

		private string _remarks;

		/// <summary>
		/// createdDate is also a string, so nothing parses it and nothing checks it against
		/// expiryDate.
		/// </summary>
		private string _createdDate;

		private int? _credit;

		private int? _enable;

		private string _account;

		private string _password;

		/// <summary>
		/// An sbyte? holds only -128 to 127, so assigning an int needs a cast, and a value such as
		/// 200 would wrap to -56 in an unchecked context.
		/// </summary>
		private sbyte? _active;

		private int? _createUserId;

		/// <summary>
		/// Unlike createdDate, this is a DateTime?, so it compares as a date. Null means no value
		/// has been set.
		/// </summary>
		private DateTime? _expiryDate;

		/// <summary>
		/// birthYear, birthMonthDay, lunarYear and lunarMonthDay are short?, limited to -32,768 to
		/// 32,767. Each is set independently of the others and of birthday.
		/// </summary>
		private short? _birthYear;

		private short? _birthMonthDay;

		private short? _lunarYear;

		private short? _lunarMonthDay;




		public virtual DateTime? expiryDate
		{
			get
			{
				return this._expiryDate;
			}
			set
			{
				this._expiryDate = value;
			}
		}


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


		public virtual long? customerCategoryUid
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


		public virtual string number
		{
			get
			{
				return this._number;
			}
			set
			{
				this._number = value;
			}
		}


		public virtual string name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}


		public virtual decimal? point
		{
			get
			{
				return this._point;
			}
			set
			{
				this._point = value;
			}
		}


		public virtual decimal? discount
		{
			get
			{
				return this._discount;
			}
			set
			{
				this._discount = value;
			}
		}


		public virtual decimal? money
		{
			get
			{
				return this._money;
			}
			set
			{
				this._money = value;
			}
		}


		public virtual string tel
		{
			get
			{
				return this._tel;
			}
			set
			{
				this._tel = value;
			}
		}


		public virtual string birthday
		{
			get
			{
				return this._birthday;
			}
			set
			{
				this._birthday = value;
			}
		}


		public virtual string qq
		{
			get
			{
				return this._qq;
			}
			set
			{
				this._qq = value;
			}
		}


		public virtual string email
		{
			get
			{
				return this._email;
			}
			set
			{
				this._email = value;
			}
		}


		public virtual string address
		{
			get
			{
				return this._address;
			}
			set
			{
				this._address = value;
			}
		}


		public virtual string remarks
		{
			get
			{
				return this._remarks;
			}
			set
			{
				this._remarks = value;
			}
		}


		public virtual string createdDate
		{
			get
			{
				return this._createdDate;
			}
			set
			{
				this._createdDate = value;
			}
		}


		public virtual int? credit
		{
			get
			{
				return this._credit;
			}
			set
			{
				this._credit = value;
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


		public virtual string account
		{
			get
			{
				return this._account;
			}
			set
			{
				this._account = value;
			}
		}


		public virtual string password
		{
			get
			{
				return this._password;
			}
			set
			{
				this._password = value;
			}
		}


		public virtual sbyte? active
		{
			get
			{
				return this._active;
			}
			set
			{
				this._active = value;
			}
		}


		public virtual int? createUserId
		{
			get
			{
				return this._createUserId;
			}
			set
			{
				this._createUserId = value;
			}
		}


		public virtual short? birthYear
		{
			get
			{
				return this._birthYear;
			}
			set
			{
				this._birthYear = value;
			}
		}


		public virtual short? birthMonthDay
		{
			get
			{
				return this._birthMonthDay;
			}
			set
			{
				this._birthMonthDay = value;
			}
		}


		public virtual short? lunarYear
		{
			get
			{
				return this._lunarYear;
			}
			set
			{
				this._lunarYear = value;
			}
		}


		public virtual short? lunarMonthDay
		{
			get
			{
				return this._lunarMonthDay;
			}
			set
			{
				this._lunarMonthDay = value;
			}
		}
	}
}
