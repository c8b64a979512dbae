/*
 * Holds one option value for an attribute, linked by attributeUid, in private fields; userId and
 * uid are virtual properties while the rest are not.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncUserCustomerAttributeOption : Entity
	{
		private int _userId;

		private long _uid;

		/// <summary>
		/// Stored by value with no check that the attribute exists, so a new option reports 0.
		/// </summary>
		private long _attributeUid;

		private string _optionValue;

		/// <summary>
		/// Both timestamps are non-nullable, read DateTime.MinValue until set, and are not
		/// refreshed automatically.
		/// </summary>
		private DateTime _createdDateTime;

		private DateTime _updatedDateTime;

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

		public long attributeUid
		{
			get
			{
				return this._attributeUid;
			}
			set
			{
				this._attributeUid = value;
			}
		}

		public string optionValue
		{
			get
			{
				return this._optionValue;
			}
			set
			{
				this._optionValue = value;
			}
		}

		public DateTime createdDateTime
		{
			get
			{
				return this._createdDateTime;
			}
			set
			{
				this._createdDateTime = value;
			}
		}

		public DateTime updatedDateTime
		{
			get
			{
				return this._updatedDateTime;
			}
			set
			{
				this._updatedDateTime = value;
			}
		}

		public SyncUserCustomerAttributeOption()
		{
		}
	}
}
