/*
 * Keeps one product attribute row as plain get/set pairs with no logic. Each property reads and
 * writes its own private field, and derived types may override any of them because all are
 * virtual. No value is checked.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductAttribute:Entity
    {
        private int _userId;
		private long _uid;
		private string _attributeGroup;
		private string _attributeName;
		private string _attributeValue;
		/// <summary>
		/// Non-nullable long, so an attribute never given a package reads 0 rather than null.
		/// </summary>
		private long _packageUid;
		/// <summary>
		/// Stored as text, not a number: if compared as strings, "10" sorts before "9".
		/// </summary>
		private string _sortValue;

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
		public virtual string attributeGroup
        {
            set { _attributeGroup = value; }
            get { return _attributeGroup; }
        }
		public virtual string attributeName
        {
            set { _attributeName = value; }
            get { return _attributeName; }
        }
		public virtual string attributeValue
        {
            set { _attributeValue = value; }
            get { return _attributeValue; }
        }
		public virtual long packageUid
        {
            set { _packageUid = value; }
            get { return _packageUid; }
        }
		public virtual string sortValue
        {
            set { _sortValue = value; }
            get { return _sortValue; }
        }
        #endregion
    }


}
