/*
 * Holds one attribute package row as a data object derived from Entity: user id, uid, name, a type
 * code, a nullable enjoyDiscount value and a sort value. Every property is a plain virtual get/set
 * with no checks.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 商品附加属性包实体类
    /// </summary>
	public class SyncProductAttributePackage : Entity
	{
		private int _userId;

		private long _uid;

		private string _packageName;

		/// <summary>
		/// packageType is a plain int and reads as 0 until set, while enjoyDiscount beside it is
		/// nullable and reads as null.
		/// </summary>
		private int _packageType;

		private int? _enjoyDiscount;

		/// <summary>
		/// sortValue is a string, so sorting by it orders by characters, and "10" comes before "9".
		/// </summary>
		private string _sortValue;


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


		public virtual string packageName
		{
			get
			{
				return this._packageName;
			}
			set
			{
				this._packageName = value;
			}
		}


		public virtual int packageType
		{
			get
			{
				return this._packageType;
			}
			set
			{
				this._packageType = value;
			}
		}


		public virtual int? enjoyDiscount
		{
			get
			{
				return this._enjoyDiscount;
			}
			set
			{
				this._enjoyDiscount = value;
			}
		}


		public virtual string sortValue
		{
		    get
		    {
		        return this._sortValue;
		    }
		    set
		    {
		        this._sortValue = value;
		    }
		}
	}
}
