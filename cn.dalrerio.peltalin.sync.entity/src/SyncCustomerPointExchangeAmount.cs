/*
 * Stores point exchange amount settings as nullable values, using two auto-properties and four
 * properties backed by private fields. Every value starts as null, so a fresh instance can tell
 * unset from zero.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncCustomerPointExchangeAmount : Entity
	{
		private int? _userId;

		private long? _uid;

		private decimal? _pointExchangeAmount;

		private decimal? _amountToExchange;

		/// <summary>
		/// amountExchangeMode and maxPercentage are not virtual, unlike the field-backed properties
		/// below, so a subclass cannot override them.
		/// </summary>
		public short? amountExchangeMode
		{
			get;
			set;
		}

		public decimal? maxPercentage
		{
			get;
			set;
		}

		public virtual int? userId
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

		public virtual long? uid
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

		public virtual decimal? pointExchangeAmount
		{
			get
			{
				return this._pointExchangeAmount;
			}
			set
			{
				this._pointExchangeAmount = value;
			}
		}

		public virtual decimal? amountToExchange
		{
			get
			{
				return this._amountToExchange;
			}
			set
			{
				this._amountToExchange = value;
			}
		}

		public SyncCustomerPointExchangeAmount()
		{
		}
	}
}
