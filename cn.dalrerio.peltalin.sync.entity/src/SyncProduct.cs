/*
 * Holds one product record as a data object derived from Entity, covering identity, prices, stock
 * levels, descriptive text, ten free attribute slots and several int values. Each public property
 * is a virtual get/set over private storage with no validation. Stock is not kept between minStock
 * and maxStock, and the prices are not derived from one another. Storage is mixed, with fields for
 * most values and private auto-properties for noStock and attribute5 to attribute10. All of it is
 * nullable, so unset values read as null.
 */
using System;
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 产品实体类
    /// </summary>
	public class SyncProduct : Entity
	{
		/// <summary>
		/// id is an int? and uid is a long?. Both are kept, and nothing here ties one to the other.
		/// </summary>
		private int? _id;

		private long? _uid;

		private long? _categoryUid;

		private long? _supplierUid;

		private int? _userId;

		private string _name;

		private string _barcode;

		/// <summary>
		/// buyPrice, sellPrice, sellPrice2 and customerPrice are independent nullable decimals.
		/// Nothing here stops sellPrice from falling below buyPrice or any price from going
		/// negative.
		/// </summary>
		private decimal? _buyPrice;

		private decimal? _sellPrice;

		/// <summary>
		/// stock, maxStock and minStock are decimal?, so fractional quantities are allowed. For
		/// example, stock 12.5 with minStock 20 and maxStock 10 is stored exactly as given.
		/// </summary>
		private decimal? _stock;

		private decimal? _maxStock;

		private decimal? _minStock;

		private string _pinyin;

		private decimal? _sellPrice2;

		private decimal? _customerPrice;

		/// <summary>
		/// productionDate is a string, while createdDatetime and updatedDatetime are DateTime?.
		/// shelfLife is not applied to productionDate anywhere here, so no expiry date is computed.
		/// </summary>
		private string _productionDate;

		private int? _shelfLife;

		private string _attribute1;

		private string _attribute2;

		private string _attribute3;

		private string _attribute4;

		/// <summary>
		/// isPoint, isCustomerDiscount, enable, isGift and isCaseProduct are int?, so any int or
		/// null is accepted.
		/// </summary>
		private int? _isPoint;

		private int? _isCustomerDiscount;

		private int? _enable;

		private string _description;

		private DateTime? _createdDatetime;

		private DateTime? _updatedDatetime;

		private int? _isGift;

		private int? _isCaseProduct;

		/// <summary>
		/// This is a private auto-property rather than a field. The public noStock property wraps
		/// it, so it behaves the same as the field-backed values.
		/// </summary>
		private short? _noStock {
		    get;
		    set;
		}

        /// <summary>
        /// attribute5 to attribute10 use this private auto-property form, while attribute1 to
        /// attribute4 use plain fields. All ten are wrapped the same way by public virtual
        /// properties.
        /// </summary>
        private string _attribute5 { get; set; }

        private string _attribute6 { get; set; }

        private string _attribute7 { get; set; }

        private string _attribute8 { get; set; }

        private string _attribute9 { get; set; }

	    private string _attribute10 { get; set; }


		public virtual int? id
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


		public virtual long? categoryUid
		{
			get
			{
				return this._categoryUid;
			}
			set
			{
				this._categoryUid = value;
			}
		}


		public virtual long? supplierUid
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


		public virtual string barcode
		{
			get
			{
				return this._barcode;
			}
			set
			{
				this._barcode = value;
			}
		}


		public virtual decimal? buyPrice
		{
			get
			{
				return this._buyPrice;
			}
			set
			{
				this._buyPrice = value;
			}
		}


		public virtual decimal? sellPrice
		{
			get
			{
				return this._sellPrice;
			}
			set
			{
				this._sellPrice = value;
			}
		}


		public virtual decimal? stock
		{
			get
			{
				return this._stock;
			}
			set
			{
				this._stock = value;
			}
		}


		public virtual decimal? maxStock
		{
			get
			{
				return this._maxStock;
			}
			set
			{
				this._maxStock = value;
			}
		}


		public virtual decimal? minStock
		{
			get
			{
				return this._minStock;
			}
			set
			{
				this._minStock = value;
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


		public virtual decimal? sellPrice2
		{
			get
			{
				return this._sellPrice2;
			}
			set
			{
				this._sellPrice2 = value;
			}
		}


		public virtual decimal? customerPrice
		{
			get
			{
				return this._customerPrice;
			}
			set
			{
				this._customerPrice = value;
			}
		}


		public virtual string productionDate
		{
			get
			{
				return this._productionDate;
			}
			set
			{
				this._productionDate = value;
			}
		}


		public virtual int? shelfLife
		{
			get
			{
				return this._shelfLife;
			}
			set
			{
				this._shelfLife = value;
			}
		}


		public virtual string attribute1
		{
			get
			{
				return this._attribute1;
			}
			set
			{
				this._attribute1 = value;
			}
		}


		public virtual string attribute2
		{
			get
			{
				return this._attribute2;
			}
			set
			{
				this._attribute2 = value;
			}
		}


		public virtual string attribute3
		{
			get
			{
				return this._attribute3;
			}
			set
			{
				this._attribute3 = value;
			}
		}


		public virtual string attribute4
		{
			get
			{
				return this._attribute4;
			}
			set
			{
				this._attribute4 = value;
			}
		}


		public virtual int? isPoint
		{
			get
			{
				return this._isPoint;
			}
			set
			{
				this._isPoint = value;
			}
		}


		public virtual int? isCustomerDiscount
		{
			get
			{
				return this._isCustomerDiscount;
			}
			set
			{
				this._isCustomerDiscount = value;
			}
		}


		public virtual int? enable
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


		public virtual string description
		{
			get
			{
				return this._description;
			}
			set
			{
				this._description = value;
			}
		}


		public virtual DateTime? createdDatetime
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


		public virtual DateTime? updatedDatetime
		{
			get
			{
				return this._updatedDatetime;
			}
			set
			{
				this._updatedDatetime = value;
			}
		}


		public virtual int? isGift
		{
			get
			{
				return this._isGift;
			}
			set
			{
				this._isGift = value;
			}
		}


		public virtual int? isCaseProduct
		{
			get
			{
				return this._isCaseProduct;
			}
			set
			{
				this._isCaseProduct = value;
			}
		}


		/// <summary>
		/// A short? holds -32,768 to 32,767 or null, so an int assigned here needs a cast.
		/// </summary>
		public virtual short? noStock
		{
			get
			{
				return this._noStock;
			}
			set
			{
				this._noStock = value;
			}
		}


		public virtual string attribute5
		{
			get
			{
				return this._attribute5;
			}
			set
			{
				this._attribute5 = value;
			}
		}


		public virtual string attribute6
		{
			get
			{
				return this._attribute6;
			}
			set
			{
				this._attribute6 = value;
			}
		}

		public virtual string attribute7
		{
		    get
		    {
		        return this._attribute7;
		    }
		    set
		    {
		        this._attribute7 = value;
		    }
		}

		public virtual string attribute8
		{
		    get
		    {
		        return this._attribute8;
		    }
		    set
		    {
		        this._attribute8 = value;
		    }
		}

		public virtual string attribute9
		{
		    get
		    {
		        return this._attribute9;
		    }
		    set
		    {
		        this._attribute9 = value;
		    }
		}

		public virtual string attribute10
		{
		    get
		    {
		        return this._attribute10;
		    }
		    set
		    {
		        this._attribute10 = value;
		    }
		}
	}
}
