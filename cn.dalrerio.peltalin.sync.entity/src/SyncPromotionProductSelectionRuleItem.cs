/*
 * One entry of a promotion product selection rule, tied to its rule by productSelectionRuleUid. It
 * names a target through entityType and entityKey, with an include code and an optional group.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionProductSelectionRuleItem : Entity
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

        private long _productSelectionRuleUid;

        public virtual long productSelectionRuleUid
        {
            get { return _productSelectionRuleUid; }
            set { _productSelectionRuleUid = value; }
        }

        /// <summary>
        /// entityKey is read together with this string; any text or null is accepted.
        /// </summary>
        private string _entityType;

        public virtual string entityType
        {
            get { return _entityType; }
            set { _entityType = value; }
        }


        private long _entityKey;

        public virtual long entityKey
        {
            get { return _entityKey; }
            set { _entityKey = value; }
        }


        private int _includeType;

        public virtual int includeType
        {
            get { return _includeType; }
            set { _includeType = value; }
        }

        /// <summary>
        /// Nullable int; the class defines no grouping rule, so null and any number are stored as
        /// given.
        /// </summary>
        private int? _group;

        public virtual int? group
        {
            get { return _group; }
            set { _group = value; }
        }
    }
}
