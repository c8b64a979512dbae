/*
 * Holds one product tag carrying a userId: its uid, name, an optional sort position and the group
 * it sits in by groupUid.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductTag : Entity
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

        private string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Null means no position was set; code that sorts by it must decide where such tags go.
        /// </summary>
        private int? _orderIndex;

        public virtual int? orderIndex
        {
            get { return _orderIndex; }
            set { _orderIndex = value; }
        }

        /// <summary>
        /// Non-nullable, so a tag without a group reads as 0.
        /// </summary>
        private long _groupUid;

        public virtual long groupUid
        {
            get { return _groupUid; }
            set { _groupUid = value; }
        }
    }
}
