/*
 * Holds a product request header with its ids, target user, timing, payment and status values.
 * Most of these sit in private fields behind non-virtual properties, with a few auto-properties
 * for template links and the request type. The properties pass values through unchanged, so
 * relations between values, such as the two specified times or the paid amount, are not checked
 * here. A fresh instance has id, userId and targetUserId at 0 and each nullable value at null.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProductRequest : Entity
	{
		private long _id;

		private long _userId;

		private string _remarks;

		private DateTime? _createdDatetime;

		/// <summary>
		/// _isFinished is a nullable bool, so it has three states: true, false, and null for not
		/// set.
		/// </summary>
		private bool? _isFinished;

		private int? _status;

		/// <summary>
		/// Non-nullable, unlike most fields here, so an unassigned target reads 0.
		/// </summary>
		private long _targetUserId;

		private DateTime? _specifiedDeliveryTime;

		private DateTime? _specifiedArriveTime;

		private decimal? _alreadyPayAmount;

		/// <summary>
		/// _uid is nullable even though _id is not, and the class does not require either to be
		/// set.
		/// </summary>
		private long? _uid;

		/// <summary>
		/// Nothing in this class sets _mergedId; it holds only what a caller assigns and stays null
		/// otherwise.
		/// </summary>
		private long? _mergedId;

		private int? _requestSource;

		private long? _cashierUid;

		private string _orderNumber;

		public long id
		{
			get
			{
				return this._id;
			}
			set
			{
				this._id = value;
			}
		}

		public long userId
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

		/// <summary>
		/// ProductRequestTemplateUserId and ProductRequestTemplateUid are separate nullable
		/// auto-properties, and this class does not require them to be set together.
		/// </summary>
		public long? ProductRequestTemplateUserId
		{
			get;
			set;
		}

		public long? ProductRequestTemplateUid
		{
			get;
			set;
		}

		public string remarks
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

		public DateTime? createdDatetime
		{
			get
			{
				return this._createdDatetime;
			}
			set
			{
				this._createdDatetime = value;
			}
		}

		public bool? isFinished
		{
			get
			{
				return this._isFinished;
			}
			set
			{
				this._isFinished = value;
			}
		}

		public int? status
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

		public long targetUserId
		{
			get
			{
				return this._targetUserId;
			}
			set
			{
				this._targetUserId = value;
			}
		}

		public DateTime? specifiedDeliveryTime
		{
			get
			{
				return this._specifiedDeliveryTime;
			}
			set
			{
				this._specifiedDeliveryTime = value;
			}
		}

		public DateTime? specifiedArriveTime
		{
			get
			{
				return this._specifiedArriveTime;
			}
			set
			{
				this._specifiedArriveTime = value;
			}
		}

		public decimal? alreadyPayAmount
		{
			get
			{
				return this._alreadyPayAmount;
			}
			set
			{
				this._alreadyPayAmount = value;
			}
		}

		public long? uid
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

		public long? mergedId
		{
			get
			{
				return this._mergedId;
			}
			set
			{
				this._mergedId = value;
			}
		}

		public int? requestSource
		{
			get
			{
				return this._requestSource;
			}
			set
			{
				this._requestSource = value;
			}
		}

		public long? cashierUid
		{
			get
			{
				return this._cashierUid;
			}
			set
			{
				this._cashierUid = value;
			}
		}

		public string orderNumber
		{
			get
			{
				return this._orderNumber;
			}
			set
			{
				this._orderNumber = value;
			}
		}

		/// <summary>
		/// productRequestType is a string auto-property that is not checked against any type record
		/// here.
		/// </summary>
		public string productRequestType
		{
			get;
			set;
		}

		public SyncProductRequest()
		{
		}
	}
}
