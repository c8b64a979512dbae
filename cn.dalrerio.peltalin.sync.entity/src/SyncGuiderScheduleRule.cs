/*
 * Holds a named schedule rule owned by a userId. Each property is a non-virtual wrapper over a
 * private field, so an instance carries only these five values.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncGuiderScheduleRule : Entity
    {
        #region Properties
        //ORG PROP|MODIFY|2018-06-24 12:49:29|int userId|userId
        //ORG PROP|MODIFY|2018-06-24 12:49:29|long uid|uid
        //ORG PROP|MODIFY|2018-06-24 12:49:29|string name|name
        //ORG PROP|MODIFY|2018-06-24 12:49:29|DateTime createdDatetime|createdDatetime
        //ORG PROP|MODIFY|2018-06-24 12:49:29|short enable|enable

        private int _userId;
        private Int64 _uid;
        private String _name;
        private DateTime _createdDatetime;
        private Int16 _enable;
        public Int32 userId {
            get { return _userId; }
            set { _userId = value; }
        }
        public Int64 uid {
            get { return _uid; }
            set { _uid = value; }
        }
        public String name {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Not nullable, so an unset instance reports DateTime.MinValue rather than null.
        /// </summary>
        public DateTime createdDatetime {
            get { return _createdDatetime; }
            set { _createdDatetime = value; }
        }
        /// <summary>
        /// An Int16 that stays 0 until it is assigned.
        /// </summary>
        public Int16 enable {
            get { return _enable; }
            set { _enable = value; }
        }
        #endregion
    }
}
