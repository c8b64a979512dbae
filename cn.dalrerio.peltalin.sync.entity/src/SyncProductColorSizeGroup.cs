/*
 * Stores a color or size group in private fields behind virtual pass-through properties, with no
 * validation or derived values.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProductColorSizeGroup : Entity
	{
		private long _uid;

		/// <summary>
		/// _type is a non-nullable short while _orderNumber is a nullable int, so an unset type
		/// reads 0 but an unset order reads null.
		/// </summary>
		private short _type;

		private string _groupName;

		private string _pinyin;

		private int? _orderNumber;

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

		public virtual short type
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

		public virtual string groupName
		{
			get
			{
				return this._groupName;
			}
			set
			{
				this._groupName = value;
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

		public SyncProductColorSizeGroup()
		{
		}
	}
}
