/*
 * Holds one guider record as a data object derived from Entity, with each property a plain get/set
 * over its backing field. The created and updated times are strings that are neither parsed nor
 * format-checked. limitGuideProduct is the only non-nullable value, so it reads as 0 until set,
 * while the rest read as null.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 服务员实体类
    /// </summary>
	public class SyncGuider : Entity
	{
		private int? _userId;

		private string _jobNumber;

		private string _name;

		private string _tel;

		/// <summary>
		/// createdDatetime and updatedDatetime are strings, so any text is accepted and nothing
		/// keeps the updated time at or after the created time. Sorting by them orders by
		/// characters.
		/// </summary>
		private string _createdDatetime;

		private string _updatedDatetime;

		private int? _enable;

		private long? _uid;

		private string _photoPath;

		private string _remarks;

		/// <summary>
		/// This is a plain int rather than an int?, so 0 stands both for unset and for an explicit
		/// 0.
		/// </summary>
		private int _limitGuideProduct;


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


		public virtual string jobNumber
		{
			get
			{
				return this._jobNumber;
			}
			set
			{
				this._jobNumber = value;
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


		public virtual string tel
		{
			get
			{
				return this._tel;
			}
			set
			{
				this._tel = value;
			}
		}


		public virtual string createdDatetime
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


		public virtual string updatedDatetime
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


		public virtual string photoPath
		{
			get
			{
				return this._photoPath;
			}
			set
			{
				this._photoPath = value;
			}
		}


		public virtual string remarks
		{
			get
			{
				return this._remarks;
			}
			set
			{
				this._remarks = value;
			}
		}


		public virtual int limitGuideProduct
		{
			get
			{
				return this._limitGuideProduct;
			}
			set
			{
				this._limitGuideProduct = value;
			}
		}
	}
}
