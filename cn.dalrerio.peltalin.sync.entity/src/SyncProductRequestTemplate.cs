/*
 * Stores a product request template's settings. Most values live in private auto-properties named
 * like fields and are wrapped by public virtual properties that forward to them. userId,
 * expectArriveDay and targetUserName are plain virtual auto-properties with no private
 * counterpart. No property checks or converts its value, so the reminder and refer values are kept
 * as the strings or numbers a caller assigns.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProductRequestTemplate : Entity
	{
		/// <summary>
		/// These private members are auto-properties rather than fields, so each public property
		/// below goes through a second getter and setter, with the same effect as a plain backing
		/// field.
		/// </summary>
		private long _uid
		{
			get;
			set;
		}

		private string _name
		{
			get;
			set;
		}

		private short? _requestQuantityType
		{
			get;
			set;
		}

		/// <summary>
		/// _referParameters, _remindCycleValue and _remindTime are strings stored as given, and
		/// nothing in this class parses their content.
		/// </summary>
		private string _referParameters
		{
			get;
			set;
		}

		private short? _remindCycleType
		{
			get;
			set;
		}

		private string _remindCycleValue
		{
			get;
			set;
		}

		private string _remindTime
		{
			get;
			set;
		}

		/// <summary>
		/// _enable is a non-nullable short, so an unset template reads 0.
		/// </summary>
		private short _enable
		{
			get;
			set;
		}

		/// <summary>
		/// Both timestamps are non-nullable and read DateTime.MinValue until assigned; nothing here
		/// refreshes _updateDatetime when other values change.
		/// </summary>
		private DateTime _createdDatetime
		{
			get;
			set;
		}

		private DateTime _updateDatetime
		{
			get;
			set;
		}

		/// <summary>
		/// _productNum is not computed from any item list in this class; it holds what a caller
		/// sets, or null.
		/// </summary>
		private int? _productNum
		{
			get;
			set;
		}

		public virtual long userId
		{
			get;
			set;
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

		public virtual short? requestQuantityType
		{
			get
			{
				return this._requestQuantityType;
			}
			set
			{
				this._requestQuantityType = value;
			}
		}

		public virtual int? expectArriveDay
		{
			get;
			set;
		}

		public virtual string referParameters
		{
			get
			{
				return this._referParameters;
			}
			set
			{
				this._referParameters = value;
			}
		}

		public virtual short? remindCycleType
		{
			get
			{
				return this._remindCycleType;
			}
			set
			{
				this._remindCycleType = value;
			}
		}

		public virtual string remindCycleValue
		{
			get
			{
				return this._remindCycleValue;
			}
			set
			{
				this._remindCycleValue = value;
			}
		}

		public virtual string remindTime
		{
			get
			{
				return this._remindTime;
			}
			set
			{
				this._remindTime = value;
			}
		}

		public virtual short enable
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

		public virtual DateTime createdDatetime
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

		public virtual DateTime updateDatetime
		{
			get
			{
				return this._updateDatetime;
			}
			set
			{
				this._updateDatetime = value;
			}
		}

		public virtual int? productNum
		{
			get
			{
				return this._productNum;
			}
			set
			{
				this._productNum = value;
			}
		}

		public virtual string targetUserName
		{
			get;
			set;
		}

		public SyncProductRequestTemplate()
		{
		}
	}
}
