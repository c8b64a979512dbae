/*
 * Holds one buyer record as plain values kept in private fields. Each value is exposed through a
 * virtual get/set property that reads or writes its field with no checks or conversion. It derives
 * from Entity and adds no behavior beyond storage, so any validation or mapping happens in the
 * code that fills or reads it. No property affects another, so they can be set in any order.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	/// <summary>
	/// Every property here is virtual, so a subclass can override any getter or setter, and the
	/// parameterless constructor leaves each field at its default.
	/// </summary>
	public class SyncBuyer : Entity
	{
		/// <summary>
		/// Non-nullable long fields like this one read 0 on a fresh instance, so 0 cannot be told
		/// apart from a value that was never set.
		/// </summary>
		private long _userId;

		private long _uid;

		private long _buyerUserId;

		private string _buyerOpenId;

		/// <summary>
		/// Nullable fields like this one start as null, which lets a caller tell an unset value
		/// from 0.
		/// </summary>
		private long? _buyerCategoryUid;

		private string _buyerName;

		private string _number;

		private string _address;

		private string _zipcode;

		private string _tel;

		private string _fax;

		/// <summary>
		/// _contractStart and _contractEnd are independent nullable dates, and nothing here checks
		/// that the start comes before the end.
		/// </summary>
		private DateTime? _contractStart;

		private DateTime? _contractEnd;

		private long? _warehouseId;

		private string _shipMethod;

		private string _remarks;

		/// <summary>
		/// _status is a nullable int with no allowed values enforced here; any int, or null, is
		/// stored as given.
		/// </summary>
		private int? _status;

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

		public virtual long buyerUserId
		{
			get
			{
				return this._buyerUserId;
			}
			set
			{
				this._buyerUserId = value;
			}
		}

		public virtual string buyerOpenId
		{
			get
			{
				return this._buyerOpenId;
			}
			set
			{
				this._buyerOpenId = value;
			}
		}

		public virtual long? buyerCategoryUid
		{
			get
			{
				return this._buyerCategoryUid;
			}
			set
			{
				this._buyerCategoryUid = value;
			}
		}

		public virtual string buyerName
		{
			get
			{
				return this._buyerName;
			}
			set
			{
				this._buyerName = value;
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

		public virtual string zipcode
		{
			get
			{
				return this._zipcode;
			}
			set
			{
				this._zipcode = value;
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

		public virtual string fax
		{
			get
			{
				return this._fax;
			}
			set
			{
				this._fax = value;
			}
		}

		public virtual DateTime? contractStart
		{
			get
			{
				return this._contractStart;
			}
			set
			{
				this._contractStart = value;
			}
		}

		public virtual DateTime? contractEnd
		{
			get
			{
				return this._contractEnd;
			}
			set
			{
				this._contractEnd = value;
			}
		}

		public virtual long? warehouseId
		{
			get
			{
				return this._warehouseId;
			}
			set
			{
				this._warehouseId = value;
			}
		}

		public virtual string shipMethod
		{
			get
			{
				return this._shipMethod;
			}
			set
			{
				this._shipMethod = value;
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

		public virtual int? status
		{
			get
			{
				return this._status;
			}
			set
			{
				this._status = value;
			}
		}

		/// <summary>
		/// Sets nothing, so new SyncBuyer() reports userId 0, buyerName null and contractStart null
		/// until the properties are assigned.
		/// </summary>
		public SyncBuyer()
		{
		}
	}
}
