/*
 * Links a userId to a settlement rule through settlementRuleUid, which holds a value of the kind
 * stored in SyncSettlementRule.uid, and adds an Int32 priority.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncSettlementRuleSelect : Entity
    {
        #region Properties
        //ORG PROP|MODIFY|2019-01-12 12:12:58|long uid|uid
        private Int64 _uid;
        public virtual Int64 uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        //ORG PROP|MODIFY|2019-01-12 12:12:58|int userId|userId
        private Int32 _userId;
        public virtual Int32 userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        //ORG PROP|MODIFY|2019-01-12 12:12:58|long settlementRuleUid|settlementRuleUid
        private Int64 _settlementRuleUid;
        public virtual Int64 settlementRuleUid
        {
            get { return _settlementRuleUid; }
            set { _settlementRuleUid = value; }
        }

        //ORG PROP|MODIFY|2019-01-12 12:12:58|int priority|priority
        private Int32 _priority;
        /// <summary>
        /// A plain Int32; this class does not sort or compare entries, so whether a lower or higher
        /// value ranks first is up to callers.
        /// </summary>
        public virtual Int32 priority
        {
            get { return _priority; }
            set { _priority = value; }
        }
        #endregion
    }
}
