/*
 * Holds a notification: owner user id, uid, title, message text, an optional client print flag, an
 * optional end time and a creation time. Every property except clientPrintNotify is virtual, and
 * each stores and returns its field unchanged.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncNotification : Entity
    {
        private int _userId;
        private long _uid;
        private string _title;
        private string _message;
        private short? _clientPrintNotify;
        /// <summary>
        /// endDatetime stays null until assigned. createdDatetime is non-nullable and reads
        /// DateTime.MinValue until assigned.
        /// </summary>
        private DateTime? _endDatetime;
        private DateTime _createdDatetime;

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

        public virtual string title
        {
            get { return _title; }
            set { _title = value; }
        }

        public virtual string message
        {
            get { return _message; }
            set { _message = value; }
        }

        public short? clientPrintNotify
        {
            get { return _clientPrintNotify; }
            set { _clientPrintNotify = value; }
        }

        public virtual DateTime? endDatetime
        {
            get { return _endDatetime; }
            set { _endDatetime = value; }
        }

        public virtual DateTime createdDatetime
        {
            get { return _createdDatetime; }
            set { _createdDatetime = value; }
        }
    }
}
