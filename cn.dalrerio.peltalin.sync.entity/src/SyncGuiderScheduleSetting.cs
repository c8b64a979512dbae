/*
 * Records a schedule entry for one guider at a given datetime. guiderUid holds a guider's uid, and
 * scheduleRuleUid, when not null, holds a value of the kind stored in SyncGuiderScheduleRule.uid.
 * All properties are virtual wrappers over private fields, so a subclass may override them.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncGuiderScheduleSetting : Entity
    {
        #region Properties
        //ORG PROP|MODIFY|2018-06-23 21:33:45|int userId|userId
        //ORG PROP|MODIFY|2018-06-23 21:33:45|long uid|uid
        //ORG PROP|MODIFY|2018-06-23 21:33:45|long guiderUid|guiderUid
        //ORG PROP|MODIFY|2018-06-23 21:33:45|DateTime datetime|datetime
        //ORG PROP|MODIFY|2018-06-23 21:33:45|int scheduleType|scheduleType
        //ORG PROP|MODIFY|2018-06-23 21:33:45|long? scheduleRuleUid|scheduleRuleUid
        //ORG PROP|MODIFY|2018-06-23 21:33:45|DateTime createdDatetime|createdDatetime
        //ORG PROP|MODIFY|2018-06-23 21:33:45|DateTime? updatedDatetime|updatedDatetime

        private int _userId;
        private Int64 _uid;
        private Int64 _guiderUid;
        private DateTime _datetime;
        private int _scheduleType;
        private Int64? _scheduleRuleUid;
        private DateTime _createdDatetime;
        private DateTime? _updatedDatetime;
        public virtual int userId {
            get { return _userId; }
            set { _userId = value; }
        }
        public virtual Int64 uid {
            get { return _uid; }
            set { _uid = value; }
        }
        public virtual Int64 guiderUid {
            get { return _guiderUid; }
            set { _guiderUid = value; }
        }
        /// <summary>
        /// A single DateTime; any time-of-day part is kept as assigned, and nothing here truncates
        /// it to a date.
        /// </summary>
        public virtual DateTime datetime {
            get { return _datetime; }
            set { _datetime = value; }
        }
        public virtual int scheduleType {
            get { return _scheduleType; }
            set { _scheduleType = value; }
        }
        /// <summary>
        /// Null when the entry carries no rule uid; callers must check HasValue before reading
        /// Value, which throws InvalidOperationException on null.
        /// </summary>
        public virtual Int64? scheduleRuleUid {
            get { return _scheduleRuleUid; }
            set { _scheduleRuleUid = value; }
        }
        public virtual DateTime createdDatetime {
            get { return _createdDatetime; }
            set { _createdDatetime = value; }
        }
        public virtual DateTime? updatedDatetime {
            get { return _updatedDatetime; }
            set { _updatedDatetime = value; }
        }
        #endregion
    }
}
