/*
 * Holds one conversion row linking a product to a unit as a data object derived from Entity, with
 * an exchange quantity plus isBase, isRequest and enable ints. Every value is non-nullable, so a
 * row that was never filled in reads as all zeros.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 产品换算表实体类
    /// </summary>
	public class SyncProductUnitExchange : Entity
	{
		private int _userId;

		private long _productUid;

		private long _productUnitUid;

		/// <summary>
		/// This defaults to 0, and nothing here rejects 0 or a negative value. A caller that
		/// divides a decimal by it gets a DivideByZeroException when it is 0.
		/// </summary>
		private decimal _exchangeQuantity;

		/// <summary>
		/// Nothing here limits each product to a single row with isBase set.
		/// </summary>
		private int _isBase;

		private int _isRequest;

		private int _enable;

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


		public virtual long productUid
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


		public virtual long productUnitUid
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


		public virtual decimal exchangeQuantity
		{
			get
			{
				return this._exchangeQuantity;
			}
			set
			{
				this._exchangeQuantity = value;
			}
		}


		public virtual int isBase
		{
			get
			{
				return this._isBase;
			}
			set
			{
				this._isBase = value;
			}
		}


		public virtual int isRequest
		{
			get
			{
				return this._isRequest;
			}
			set
			{
				this._isRequest = value;
			}
		}


		public virtual int enable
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
	}
}
