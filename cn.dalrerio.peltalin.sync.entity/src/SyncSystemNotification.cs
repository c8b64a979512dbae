/*
 * Holds one system notification with a uid, an int typeNumber, a title, its content text and a
 * timestamp.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncSystemNotification : Entity
    {
        private long _uid;

        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }


        /// <summary>
        /// An int code with no allowed values defined here.
        /// </summary>
        private int _typeNumber;

        public virtual int typeNumber
        {
            get { return _typeNumber; }
            set { _typeNumber = value; }
        }

        private string _title;

        public virtual string title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Free text; the class sets no length limit and accepts null.
        /// </summary>
        private string _content;

        public virtual string content
        {
            get { return _content; }
            set { _content = value; }
        }

        /// <summary>
        /// Non-nullable, so an unset time reads as DateTime.MinValue.
        /// </summary>
        private DateTime _dateTime;

        public virtual DateTime dateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }
    }

}
