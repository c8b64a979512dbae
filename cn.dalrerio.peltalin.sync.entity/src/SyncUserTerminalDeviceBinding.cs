/*
 * Records a binding between a key and a client device for a user, with creation, bind and expiry
 * times. The values sit in private fields behind virtual pass-through properties.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncUserTerminalDeviceBinding : Entity
	{
		private int _userId;

		/// <summary>
		/// The key is stored as given, and no format or uniqueness check is done in this class.
		/// </summary>
		private string _key;

		private string _clientDeviceNO;

		private DateTime _createDateTime;

		/// <summary>
		/// _bindDateTime is nullable, so a record with no bind time reads null, while
		/// _expiredDateTime is not nullable and reads DateTime.MinValue until set.
		/// </summary>
		private DateTime? _bindDateTime;

		/// <summary>
		/// No comparison with the current time happens here; deciding whether a binding has expired
		/// is left to the code that reads this value.
		/// </summary>
		private DateTime _expiredDateTime;

		private short? _sourceType;

		public virtual int userId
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

		public virtual string key
		{
			get
			{
				return this._key;
			}
			set
			{
				this._key = value;
			}
		}

		public virtual string clientDeviceNO
		{
			get
			{
				return this._clientDeviceNO;
			}
			set
			{
				this._clientDeviceNO = value;
			}
		}

		public virtual DateTime createDateTime
		{
			get
			{
				return this._createDateTime;
			}
			set
			{
				this._createDateTime = value;
			}
		}

		public virtual DateTime? bindDateTime
		{
			get
			{
				return this._bindDateTime;
			}
			set
			{
				this._bindDateTime = value;
			}
		}

		public virtual DateTime expiredDateTime
		{
			get
			{
				return this._expiredDateTime;
			}
			set
			{
				this._expiredDateTime = value;
			}
		}

		public virtual short? sourceType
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

		public SyncUserTerminalDeviceBinding()
		{
		}
	}
}
