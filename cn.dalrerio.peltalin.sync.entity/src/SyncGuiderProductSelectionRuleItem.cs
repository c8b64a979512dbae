/*
 * Links a guider to one target identified by the pair entityType and entityKey, with an int
 * includeType code.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncGuiderProductSelectionRuleItem : Entity
    {
        private long _uid;

        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        private long _guiderUid;

        public virtual long guiderUid
        {
            get { return _guiderUid; }
            set { _guiderUid = value; }
        }

        /// <summary>
        /// entityKey is read together with this string. The class defines no allowed values, so any
        /// text or null is stored.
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
    }
}
