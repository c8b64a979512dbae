/*
 * Holds a price set in advance for one product, with a begin and end time and an int enable value.
 */
using System;
using DalreRio.Ood.Kernel;


namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductPresetPrice : Entity
    {
        private long _uid;

        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        private long _productUid;

        public virtual long productUid
        {
            get { return _productUid; }
            set { _productUid = value; }
        }

        /// <summary>
        /// Non-nullable, so an unset price reads as 0.
        /// </summary>
        private decimal _price;

        public virtual decimal price
        {
            get { return _price; }
            set { _price = value; }
        }

        /// <summary>
        /// Both ends are non-nullable and default to DateTime.MinValue, so an unset end lies before
        /// any real begin time; no check orders them.
        /// </summary>
        private DateTime _beginDateTime;

        public virtual DateTime beginDateTime
        {
            get { return _beginDateTime; }
            set { _beginDateTime = value; }
        }

        private DateTime _endDateTime;

        public virtual DateTime endDateTime
        {
            get { return _endDateTime; }
            set { _endDateTime = value; }
        }

        private int _enable;

        public virtual int enable
        {
            get { return _enable; }
            set { _enable = value; }
        }
    }
}
