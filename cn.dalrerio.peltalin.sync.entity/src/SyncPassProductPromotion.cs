/*
 * Ties a pass product uid to a product uid under its own uid, with an int enable value.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPassProductPromotion : Entity
    {
        private long _uid;

        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        private long _passProductUid;

        public virtual long passProductUid
        {
            get { return _passProductUid; }
            set { _passProductUid = value; }
        }

        private long _productUid;

        public virtual long productUid
        {
            get { return _productUid; }
            set { _productUid = value; }
        }

        /// <summary>
        /// An int, not a bool, so values beyond 0 and 1 are accepted unchanged.
        /// </summary>
        private int _enable;

        public virtual int enable
        {
            get { return _enable; }
            set { _enable = value; }
        }


    }

}
