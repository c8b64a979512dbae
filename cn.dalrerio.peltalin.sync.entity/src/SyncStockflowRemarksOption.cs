/*
 * Holds one preset remark option for stock flow entries under a userId and uid pair; every member
 * is a virtual property over a plain field, with no checks on set.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Preset remark text for stock flow entries, with an int enable flag and a non-nullable
    /// datetime.
    /// </summary>
    public class SyncStockflowRemarksOption : Entity
    {
        private int _userId = new int();
        public virtual int userId
        {
            get { return this._userId; }
            set { this._userId = value; }
        }

        private long _uid = new long();
        public virtual long uid
        {
            get { return this._uid; }
            set { this._uid = value; }
        }

        private string _content = null;
        public virtual string content
        {
            get { return this._content; }
            set { this._content = value; }
        }

        /// <summary>
        /// An int rather than a bool, so values other than 0 and 1 are stored as received.
        /// </summary>
        private int _enable = new int();
        public virtual int enable
        {
            get { return this._enable; }
            set { this._enable = value; }
        }

        /// <summary>
        /// An unset value reads as DateTime.MinValue, not null.
        /// </summary>
        private DateTime _datetime = new DateTime();
        public virtual DateTime datetime
        {
            get { return this._datetime; }
            set { this._datetime = value; }
        }


    }

}
