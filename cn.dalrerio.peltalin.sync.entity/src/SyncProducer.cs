/*
 * Stores a producer record in private fields behind virtual get/set properties that pass values
 * through unchanged, with no validation.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProducer : Entity
	{
		private long _uid;

		private string _number;

		private string _name;

		private string _tel;

		/// <summary>
		/// _role and _enable are plain shorts with no nullable form, so a new instance reports 0
		/// for both rather than an unset state.
		/// </summary>
		private short _role;

		private short _enable;

		/// <summary>
		/// Non-nullable DateTime: until it is assigned, createdDatetime returns DateTime.MinValue,
		/// not null or the current time.
		/// </summary>
		private DateTime _createdDatetime;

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

		public virtual short role
		{
			get
			{
				return this._role;
			}
			set
			{
				this._role = value;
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

		public SyncProducer()
		{
		}
	}
}
