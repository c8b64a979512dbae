/*
 * Stores one color or size entry in private fields exposed through virtual get/set properties that
 * apply no checks. groupUid ties the entry to a group by value only.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProductColorSize : Entity
	{
		private string _name;

		private string _pinyin;

		/// <summary>
		/// _orderNumber and _type are nullable ints, so null marks an unset value; nothing here
		/// enforces uniqueness or a range for either.
		/// </summary>
		private int? _orderNumber;

		private int? _type;

		/// <summary>
		/// Non-nullable, so an entry created without a group reports groupUid 0.
		/// </summary>
		private long _groupUid;

		private string _number;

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

		public virtual string pinyin
		{
			get
			{
				return this._pinyin;
			}
			set
			{
				this._pinyin = value;
			}
		}

		public virtual int? orderNumber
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

		public virtual int? type
		{
			get
			{
				return this._type;
			}
			set
			{
				this._type = value;
			}
		}

		public virtual long groupUid
		{
			get
			{
				return this._groupUid;
			}
			set
			{
				this._groupUid = value;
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

		public SyncProductColorSize()
		{
		}
	}
}
