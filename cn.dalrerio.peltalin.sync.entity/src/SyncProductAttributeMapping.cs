/*
 * Pairs two long uids, productAttributeUid and productUid, with a userId and an optional suggest
 * value; the accessors only store and return their fields.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductAttributeMapping:Entity
    {
        private int _userId;
		private long _productAttributeUid;
		private long _productUid;
		private short? _suggest;

        #region Property
        public virtual int userId
        {
            set { _userId = value; }
            get { return _userId; }
        }
		public virtual long productAttributeUid
        {
            set { _productAttributeUid = value; }
            get { return _productAttributeUid; }
        }
		public virtual long productUid
        {
            set { _productUid = value; }
            get { return _productUid; }
        }
        /// <summary>
        /// Unlike the other properties here, this one is not virtual, so a derived type cannot
        /// override it.
        /// </summary>
        public short? suggest
        {
            get { return _suggest; }
            set { _suggest = value; }
        }
        #endregion
    }


}
