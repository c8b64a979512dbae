/*
 * Carries a restaurant area's user id, uid, name and optional type with plain accessors.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncRestaurantArea:Entity
    {
		private int _userId;
		private long _uid;
		private string _name;
		/// <summary>
		/// short?, so an area may carry no type at all besides the documented 0 and 1; no other
		/// value is rejected.
		/// </summary>
		private short? _areaType;

        #region Property
        public virtual int userId
        {
            set { _userId = value; }
            get { return _userId; }
        }
		public virtual long uid
        {
            set { _uid = value; }
            get { return _uid; }
        }
		public virtual string name
        {
            set { _name = value; }
            get { return _name; }
        }
		/// <summary>
        /// 区域类型：0 - 内部 1 - 外部
        /// </summary>
		public virtual short? areaType
        {
            set { _areaType = value; }
            get { return _areaType; }
        }
        #endregion
    }


}
