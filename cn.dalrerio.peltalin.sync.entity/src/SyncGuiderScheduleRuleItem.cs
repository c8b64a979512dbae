/*
 * Holds one entry of a schedule rule. ruleUserId and ruleUid carry the same userId and uid pair
 * that SyncGuiderScheduleRule holds, hourType is an Int16 code, and hourStart and hourEnd are
 * plain Int32 values. No check is made that hourStart is below hourEnd or within any range;
 * whatever is assigned is stored.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncGuiderScheduleRuleItem : Entity
    {
        #region Properties
        //ORG PROP|MODIFY|2018-06-24 12:49:42|int id|id
        //ORG PROP|MODIFY|2018-06-24 12:49:42|int ruleUserId|ruleUserId
        //ORG PROP|MODIFY|2018-06-24 12:49:42|long ruleUid|ruleUid
        //ORG PROP|MODIFY|2018-06-24 12:49:42|short hourType|hourType
        //ORG PROP|MODIFY|2018-06-24 12:49:42|int hourStart|hourStart
        //ORG PROP|MODIFY|2018-06-24 12:49:42|int hourEnd|hourEnd
        //ORG PROP|MODIFY|2018-06-24 12:49:42|DateTime createdDatetime|createdDatetime
        //ORG PROP|MODIFY|2018-06-24 12:49:42|DateTime? updatedDatetime|updatedDatetime

        private int _id;
        private int _ruleUserId;
        private Int64 _ruleUid;
        private Int16 _hourType;
        private int _hourStart;
        private int _hourEnd;
        private DateTime _createdDatetime;
        private DateTime? _updatedDatetime;
        public Int32 id {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// This value and ruleUid below must both match for an item to belong to a given rule.
        /// </summary>
        public Int32 ruleUserId {
            get { return _ruleUserId; }
            set { _ruleUserId = value; }
        }
        public Int64 ruleUid {
            get { return _ruleUid; }
            set { _ruleUid = value; }
        }
        public Int16 hourType {
            get { return _hourType; }
            set { _hourType = value; }
        }
        public Int32 hourStart {
            get { return _hourStart; }
            set { _hourStart = value; }
        }
        public Int32 hourEnd {
            get { return _hourEnd; }
            set { _hourEnd = value; }
        }
        public DateTime createdDatetime {
            get { return _createdDatetime; }
            set { _createdDatetime = value; }
        }
        /// <summary>
        /// Only the update time is nullable; createdDatetime reads as DateTime.MinValue until it is
        /// set.
        /// </summary>
        public DateTime? updatedDatetime {
            get { return _updatedDatetime; }
            set { _updatedDatetime = value; }
        }
        #endregion
    }
}
