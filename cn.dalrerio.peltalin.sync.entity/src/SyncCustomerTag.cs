/*
 * Holds one customer tag: owner user id, tag uid, name, optional order index, the uid of its
 * group, and the id of the user who created it. orderIndex is the only nullable numeric member, so
 * an unset tag reads 0 for userId, uid, groupUid and createdUserId.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 会员标签
    /// </summary>
    public class SyncCustomerTag : Entity
    {
        private int _userId;
        private long _uid;
        private string _name;
        private int? _orderIndex;
        private long _groupUid;
        private int _createdUserId;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// null means no order index was assigned, which is distinct from an index of 0.
        /// </summary>
        public virtual int? orderIndex
        {
            get { return _orderIndex; }
            set { _orderIndex = value; }
        }

        public virtual long groupUid
        {
            get { return _groupUid; }
            set { _groupUid = value; }
        }

        public virtual int createdUserId
        {
            get { return _createdUserId; }
            set { _createdUserId = value; }
        }

    }
}
