/*
 * Holds the common attribute settings for one product as a data object derived from Entity, keyed
 * by productUid and userId. It covers brand, reward points, timing, stock deduction, weight and
 * volume, and several short? values. The seventeen field-backed values are virtual properties, and
 * the last seven are non-virtual auto-properties; none of them validates or derives anything. Only
 * userId is non-nullable, so it reads as 0 until set.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProductCommonAttribute : Entity
	{
		private int _userId;

		/// <summary>
		/// productUid is nullable, so a row can exist with no product set, and nothing here
		/// requires one.
		/// </summary>
		private long? _productUid;

		private long? _brandUid;

		/// <summary>
		/// rewardPointType is a decimal? rather than an int like the other type values in this
		/// namespace, so any decimal, including a fraction, is accepted.
		/// </summary>
		private decimal? _rewardPointType;

		private decimal? _rewardPoint;

		private int? _canAppointed;

		/// <summary>
		/// isTiming, minutesForSalePrice and atLeastMinutes are stored independently, and no charge
		/// is computed from them here.
		/// </summary>
		private int? _isTiming;

		private int? _minutesForSalePrice;

		private int? _atLeastMinutes;

		private int? _enableBatch;

		private int? _stockDeductionType;

		/// <summary>
		/// discardPriceType is a short?, so it holds -32,768 to 32,767 or null.
		/// </summary>
		private short? _discardPriceType;

		private string _pluCode;

		private string _stockPosition;

		private int? _preparationTime;

		/// <summary>
		/// volume and weight are nullable decimals with no unit or sign check.
		/// </summary>
		private decimal? _volume;

		private decimal? _weight;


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


		public virtual long? brandUid
		{
			get
			{
				return this._brandUid;
			}
			set
			{
				this._brandUid = value;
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


		public virtual decimal? rewardPointType
		{
			get
			{
				return this._rewardPointType;
			}
			set
			{
				this._rewardPointType = value;
			}
		}


		public virtual decimal? rewardPoint
		{
			get
			{
				return this._rewardPoint;
			}
			set
			{
				this._rewardPoint = value;
			}
		}


		public virtual int? canAppointed
		{
			get
			{
				return this._canAppointed;
			}
			set
			{
				this._canAppointed = value;
			}
		}


		public virtual int? isTiming
		{
			get
			{
				return this._isTiming;
			}
			set
			{
				this._isTiming = value;
			}
		}


		public virtual int? minutesForSalePrice
		{
			get
			{
				return this._minutesForSalePrice;
			}
			set
			{
				this._minutesForSalePrice = value;
			}
		}


		public virtual int? atLeastMinutes
		{
			get
			{
				return this._atLeastMinutes;
			}
			set
			{
				this._atLeastMinutes = value;
			}
		}


		public virtual int? enableBatch
		{
			get
			{
				return this._enableBatch;
			}
			set
			{
				this._enableBatch = value;
			}
		}


		public virtual int? stockDeductionType
		{
			get
			{
				return this._stockDeductionType;
			}
			set
			{
				this._stockDeductionType = value;
			}
		}


		public virtual short? discardPriceType
		{
			get
			{
				return this._discardPriceType;
			}
			set
			{
				this._discardPriceType = value;
			}
		}


		public virtual string pluCode
		{
			get
			{
				return this._pluCode;
			}
			set
			{
				this._pluCode = value;
			}
		}


		public virtual string stockPosition
		{
			get
			{
				return this._stockPosition;
			}
			set
			{
				this._stockPosition = value;
			}
		}


		public virtual int? preparationTime
		{
			get
			{
				return this._preparationTime;
			}
			set
			{
				this._preparationTime = value;
			}
		}


		public virtual decimal? volume
		{
			get
			{
				return this._volume;
			}
			set
			{
				this._volume = value;
			}
		}


		public virtual decimal? weight
		{
			get
			{
				return this._weight;
			}
			set
			{
				this._weight = value;
			}
		}


		/// <summary>
		/// atLeastAmount, minSellQuantity and the short? values that follow are auto-properties and
		/// not virtual, so a derived type cannot override them as it can the properties above.
		/// </summary>
		public decimal? atLeastAmount { get; set; }


		public decimal? minSellQuantity { get; set; }


		public short? enableSN { get; set; }


		public short? isPacking { get; set; }


		public short? isBarcodeScale { get; set; }


		public int? minutesForFree { get; set; }


		public short? isNewly { get; set; }


	}
}
