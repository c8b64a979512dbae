/*
 * Defines one customer attribute with a key, a value and three short flags. Each is kept in a
 * private field behind a virtual pass-through property.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncUserCustomerAttribute : Entity
	{
		private int _userId;

		private long _uid;

		/// <summary>
		/// Keys are stored as given, and no uniqueness per userId is checked here.
		/// </summary>
		private string _attributeKey;

		private string _attributeValue;

		/// <summary>
		/// _isRequire, _isEditable and _groupType are nullable shorts rather than bools, so any
		/// short or null can be stored, and nothing in this class maps them to true or false.
		/// </summary>
		private short? _isRequire;

		private short? _isEditable;

		private short? _groupType;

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

		public virtual string attributeKey
		{
			get
			{
				return this._attributeKey;
			}
			set
			{
				this._attributeKey = value;
			}
		}

		public virtual string attributeValue
		{
			get
			{
				return this._attributeValue;
			}
			set
			{
				this._attributeValue = value;
			}
		}

		public virtual short? isRequire
		{
			get
			{
				return this._isRequire;
			}
			set
			{
				this._isRequire = value;
			}
		}

		public virtual short? isEditable
		{
			get
			{
				return this._isEditable;
			}
			set
			{
				this._isEditable = value;
			}
		}

		public virtual short? groupType
		{
			get
			{
				return this._groupType;
			}
			set
			{
				this._groupType = value;
			}
		}

		public SyncUserCustomerAttribute()
		{
		}
	}
}
