/*
 * Holds one price entry that ties a rule, a product and a customer or customer category to a
 * decimal price. Each value is kept in a private field behind a virtual property with no checks.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProductPriceScheduleCustomerPrice : Entity
	{
		/// <summary>
		/// Every field except _id is nullable, so customerUserId or customerCategoryUid can be left
		/// unset, and nothing here requires either of them to be present.
		/// </summary>
		private int? _ruleUserId;

		private long? _ruleUid;

		private long? _productUid;

		private int? _customerUserId;

		private long? _customerCategoryUid;

		/// <summary>
		/// Nullable decimal: null means no price was given, which is distinct from a price of 0.
		/// </summary>
		private decimal? _price;

		/// <summary>
		/// _id is declared after the other fields but exposed first; it is a plain int, so a new
		/// instance reports id 0.
		/// </summary>
		private int _id;

		public virtual int id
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

		public virtual int? ruleUserId
		{
			get
			{
				return this._ruleUserId;
			}
			set
			{
				this._ruleUserId = value;
			}
		}

		public virtual long? ruleUid
		{
			get
			{
				return this._ruleUid;
			}
			set
			{
				this._ruleUid = value;
			}
		}

		public virtual long? productUid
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

		public virtual int? customerUserId
		{
			get
			{
				return this._customerUserId;
			}
			set
			{
				this._customerUserId = value;
			}
		}

		public virtual long? customerCategoryUid
		{
			get
			{
				return this._customerCategoryUid;
			}
			set
			{
				this._customerCategoryUid = value;
			}
		}

		public virtual decimal? price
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

		public SyncProductPriceScheduleCustomerPrice()
		{
		}
	}
}
