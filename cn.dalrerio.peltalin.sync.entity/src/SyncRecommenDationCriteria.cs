/*
 * One criterion of a recommendation rule, linked by ruleUid and naming its target by entityType
 * and entityKey, with an int includeType code.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncRecommenDationCriteria : Entity
    {
        private long _uid;

        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        /// <summary>
        /// Non-nullable, so an unlinked criterion reads as 0; nothing here checks that a rule with
        /// that uid exists.
        /// </summary>
        private long _ruleUid;

        public virtual long ruleUid
        {
            get { return _ruleUid; }
            set { _ruleUid = value; }
        }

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
