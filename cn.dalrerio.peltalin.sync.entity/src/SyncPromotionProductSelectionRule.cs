/*
 * Holds the header of a promotion product selection rule: owner userId, uid and the include mode
 * in isIncludeAll.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionProductSelectionRule : Entity
    {
        private int _userId;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        private long _uid;

        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        /// <summary>
        ///  （0:部分包含 1:全部包含 2:全部排除）
        /// </summary>
        private short? _isIncludeAll;
        /// <summary>
        /// Nullable short; besides the three codes listed on the field, null and any other short
        /// value are accepted.
        /// </summary>
        public short? isIncludeAll
        {
            get { return _isIncludeAll; }
            set { _isIncludeAll = value; }
        }
    }
}
