/*
 * Holds one income or expense type: owner user id, uid, content text, enable flag and timestamp.
 * Every numeric member and the DateTime are non-nullable, so an unset instance reads 0 and
 * DateTime.MinValue rather than null.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncIncomeExpensesType : Entity
    {
        private int _userId;
        private long _uid;
        private string _content;
        private int _enable;
        private DateTime _datetime;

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

        /// <summary>
        /// content is the only reference-type member and the only one that can be null.
        /// </summary>
        public virtual string content
        {
            get { return _content; }
            set { _content = value; }
        }

        /// <summary>
        /// 是否启用([n]NotActive\[y]Active)
        /// </summary>
        public virtual int enable
        {
            get { return _enable; }
            set { _enable = value; }
        }
       
        public virtual DateTime datetime
        {
            get { return _datetime; }
            set { _datetime = value; }
        }
    }
}
