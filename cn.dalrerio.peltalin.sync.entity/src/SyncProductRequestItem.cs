/*
 * Holds one line of a product request, linked to its header by productRequestId. It stores
 * product, supplier, quantity, unit, price and gift values in private fields behind non-virtual
 * pass-through properties. No arithmetic happens here: price is stored as given and is not derived
 * from quantity and productUnitPrice, so setting quantity leaves price unchanged.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProductRequestItem : Entity
	{
		private long _id;

		/// <summary>
		/// Holds the header's id by value only; nothing here checks that the header exists.
		/// </summary>
		private long _productRequestId;

		private long _userId;

		private long _productUid;

		private long _supplierUid;

		/// <summary>
		/// Non-nullable decimal, so a new item reports quantity 0; negative or fractional values
		/// are stored as given.
		/// </summary>
		private decimal _quantity;

		private decimal? _productUnitUid;

		private string _remark;

		private decimal? _productUnitPrice;

		private decimal? _price;

		/// <summary>
		/// _giftUnitQuantity and _giftProductUnitUid are independent nullables, so one may be set
		/// while the other stays null.
		/// </summary>
		private decimal? _giftUnitQuantity;

		private long? _giftProductUnitUid;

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

		public long productRequestId
		{
			get
			{
				return this._productRequestId;
			}
			set
			{
				this._productRequestId = value;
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

		public long productUid
		{
			get
			{
				return this._productUid;
			}
			set
			{
				this._productUid = value;
			}
		}

		public long supplierUid
		{
			get
			{
				return this._supplierUid;
			}
			set
			{
				this._supplierUid = value;
			}
		}

		public decimal quantity
		{
			get
			{
				return this._quantity;
			}
			set
			{
				this._quantity = value;
			}
		}

		public decimal? productUnitUid
		{
			get
			{
				return this._productUnitUid;
			}
			set
			{
				this._productUnitUid = value;
			}
		}

		public string remark
		{
			get
			{
				return this._remark;
			}
			set
			{
				this._remark = value;
			}
		}

		public decimal? productUnitPrice
		{
			get
			{
				return this._productUnitPrice;
			}
			set
			{
				this._productUnitPrice = value;
			}
		}

		public decimal? price
		{
			get
			{
				return this._price;
			}
			set
			{
				this._price = value;
			}
		}

		public decimal? giftUnitQuantity
		{
			get
			{
				return this._giftUnitQuantity;
			}
			set
			{
				this._giftUnitQuantity = value;
			}
		}

		public long? giftProductUnitUid
		{
			get
			{
				return this._giftProductUnitUid;
			}
			set
			{
				this._giftProductUnitUid = value;
			}
		}

		public SyncProductRequestItem()
		{
		}
	}
}
