/*
 * Configures a reminder for a product: a cycle in days, an option tied to quantity, sms and wx
 * notice switches each with its own content text, a timestamp, an enable flag and a crmFollowUp
 * value. The switches are stored as nullable integers, and every field starts as null.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductReminder : Entity
    {
        private long? _uid = null;
        public virtual long? uid
        {
            get { return this._uid; }
            set { this._uid = value; }
        }

        private long? _productUid = null;
        public virtual long? productUid
        {
            get { return this._productUid; }
            set { this._productUid = value; }
        }

        /// <summary>
        /// Held as a long count of days with no range check; zero or negative values are accepted.
        /// </summary>
        private long? _cycleDays = null;
        public virtual long? cycleDays
        {
            get { return this._cycleDays; }
            set { this._cycleDays = value; }
        }

        /// <summary>
        /// Integer flag, not bool; how it affects the cycle is not decided here.
        /// </summary>
        private int? _doubleCycleWithQuantity = null;
        public virtual int? doubleCycleWithQuantity
        {
            get { return this._doubleCycleWithQuantity; }
            set { this._doubleCycleWithQuantity = value; }
        }

        private int? _smsNotice = null;
        public virtual int? smsNotice
        {
            get { return this._smsNotice; }
            set { this._smsNotice = value; }
        }

        /// <summary>
        /// Free text stored as is; no length or template check happens here.
        /// </summary>
        private string _smsContent = null;
        public virtual string smsContent
        {
            get { return this._smsContent; }
            set { this._smsContent = value; }
        }

        private int? _wxNotice = null;
        public virtual int? wxNotice
        {
            get { return this._wxNotice; }
            set { this._wxNotice = value; }
        }

        private string _wxContent = null;
        public virtual string wxContent
        {
            get { return this._wxContent; }
            set { this._wxContent = value; }
        }

        private DateTime? _datetime = null;
        public virtual DateTime? datetime
        {
            get { return this._datetime; }
            set { this._datetime = value; }
        }

        private int? _enable = null;
        public virtual int? enable
        {
            get { return this._enable; }
            set { this._enable = value; }
        }

        /// <summary>
        /// Auto-property and not virtual, unlike the other members.
        /// </summary>
        public Int32? crmFollowUp { get; set; }




    }

}
