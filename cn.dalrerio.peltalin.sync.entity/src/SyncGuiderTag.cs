/*
 * Holds one guider tag: its uid, the group it sits in by groupUid, a name and an optional sort
 * position.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncGuiderTag : Entity
    {
        private long _uid;

        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        private long _groupUid;

        public virtual long groupUid
        {
            get { return _groupUid; }
            set { _groupUid = value; }
        }

        private string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Null means no position was set; code that sorts by it must place null entries itself.
        /// </summary>
        private int? _orderIndex;

        public virtual int? orderIndex
        {
            get { return _orderIndex; }
            set { _orderIndex = value; }
        }
    }
}
