/*
 * Holds one item of a selection rule, tied to its rule by the ruleUserId and ruleUid pair. Each
 * item names a target through entityType and entityKey and carries an Int32 includeType code.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncPrepaidCardProductSelectionRuleItem : Entity
    {
        #region Properties
        //ORG PROP|MODIFY|2019-10-12 12:11:00|long uid|uid
        //ORG PROP|MODIFY|2019-10-12 12:11:00|long ruleUserId|ruleUserId
        //ORG PROP|MODIFY|2019-10-12 12:11:00|long ruleUid|ruleUid
        //ORG PROP|MODIFY|2019-10-12 12:11:00|string entityType|entityType
        //ORG PROP|MODIFY|2019-10-12 12:11:00|long entityKey|entityKey
        //ORG PROP|MODIFY|2019-10-12 12:11:00|int includeType|includeType

        private Int64 _uid;

        private Int64 _ruleUserId;

        private Int64 _ruleUid;

        /// <summary>
        /// A string tag that is read together with entityKey below; the class does not check that
        /// the two agree.
        /// </summary>
        private String _entityType;

        private Int64 _entityKey;

        /// <summary>
        /// An Int32 code; the values it may take are not defined in this class.
        /// </summary>
        private Int32 _includeType;
        public virtual Int64 uid
        {
            get { return _uid; }
            set { _uid = value; }
        }
        public virtual Int64 ruleUserId
        {
            get { return _ruleUserId; }
            set { _ruleUserId = value; }
        }
        public virtual Int64 ruleUid
        {
            get { return _ruleUid; }
            set { _ruleUid = value; }
        }
        public virtual String entityType
        {
            get { return _entityType; }
            set { _entityType = value; }
        }
        public virtual Int64 entityKey
        {
            get { return _entityKey; }
            set { _entityKey = value; }
        }
        public virtual Int32 includeType
        {
            get { return _includeType; }
            set { _includeType = value; }
        }
        #endregion
    }
}
