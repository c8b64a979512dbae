/*
 * Holds one ticket tag carrying a userId: its uid, name, an enable value, a timestamp and the
 * group it sits in by groupUid.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncUserTicketTag : Entity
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
        /// An int, not a bool, so any integer is stored.
        /// </summary>
        private int _enable;

        public virtual int enable
        {
            get { return _enable; }
            set { _enable = value; }
        }

        /// <summary>
        /// Non-nullable, so an unset time reads as DateTime.MinValue.
        /// </summary>
        private DateTime _datetime;

        public virtual DateTime datetime
        {
            get { return _datetime; }
            set { _datetime = value; }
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
