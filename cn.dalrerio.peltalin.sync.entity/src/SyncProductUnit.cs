/*
 * Holds one product unit row as a data object derived from Entity: user id, uid, name and enable.
 * Every value except name is non-nullable, so an unset value reads as 0 and cannot be told apart
 * from an explicit 0.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 产品单位实体类
    /// </summary>
	public class SyncProductUnit : Entity
	{
		private int _userId;

		private long _uid;

		private string _name;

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
