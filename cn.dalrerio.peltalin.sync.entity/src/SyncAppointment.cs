/*
 * Carries one appointment record: who booked it, the service window, customer and picker contacts,
 * money amounts, and store and pickup choices. All of these are pass-through properties with no
 * checks between them.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncAppointment : Entity
    {
        /// <summary>
        /// Nullable, so a record can leave the user unset; null here stays distinct from 0.
        /// </summary>
        private int? _userId;

        public virtual int? userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        private long? _uid;

        public virtual long? uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        private long? _guiderUid;

        public virtual long? guiderUid
        {
            get { return _guiderUid; }
            set { _guiderUid = value; }
        }

        /// <summary>
        /// 服务时间
        /// </summary>
        private DateTime _beginDateTime;

        /// <summary>
        /// Non-nullable, so an appointment built without a time reads as DateTime.MinValue rather
        /// than null. Nothing checks that it precedes endDateTime.
        /// </summary>
        public DateTime beginDateTime
        {
            get { return _beginDateTime; }
            set { _beginDateTime = value; }
        }

        private DateTime _endDateTime;

        /// <summary>
        /// Same default as beginDateTime; an end earlier than the start is accepted as given.
        /// </summary>
        public DateTime endDateTime
        {
            get { return _endDateTime; }
            set { _endDateTime = value; }
        }

        private string _customerName;

        public string customerName
        {
            get { return _customerName; }
            set { _customerName = value; }
        }

        private string _customerTel;

        public string customerTel
        {
            get { return _customerTel; }
            set { _customerTel = value; }
        }

        private string _remarks;

        public string remarks
        {
            get { return _remarks; }
            set { _remarks = value; }
        }
        /// <summary>
        /// 预约金金额
        /// </summary>
        private decimal? _appointAmount;

        /// <summary>
        /// Null means no amount was set, which callers can tell apart from an amount of 0.
        /// </summary>
        public decimal? appointAmount
        {
            get { return _appointAmount; }
            set { _appointAmount = value; }
        }

        /// <summary>
        /// 预收金额
        /// </summary>
        private decimal? _prepayAount;

        /// <summary>
        /// Kept separate from appointAmount; the class does not add, compare or cap the two, so any
        /// combination is stored.
        /// </summary>
        public virtual decimal? prepayAount
        {
            get { return _prepayAount; }
            set { _prepayAount = value; }
        }


        /// <summary>
        /// 配送方式
        /// </summary>
        private int? _pickupType;

        public virtual int? pickupType
        {
            get { return _pickupType; }
            set { _pickupType = value; }
        }

        /// <summary>
        /// 生产门店UID
        /// </summary>
        private int? _produceStoreId;

        /// <summary>
        /// Stored as int? rather than the long? used for uid and guiderUid, so it holds only values
        /// in the int range.
        /// </summary>
        public virtual int? produceStoreId
        {
            get { return _produceStoreId; }
            set { _produceStoreId = value; }
        }

        /// <summary>
        /// 提货门店UID
        /// </summary>
        private int? _pickupStoreId;

        public virtual int? pickupStoreId
        {
            get { return _pickupStoreId; }
            set { _pickupStoreId = value; }
        }

        private string _pickerName;

        /// <summary>
        /// Picker contact is kept apart from customerName and customerTel, so the person collecting
        /// can differ from the customer.
        /// </summary>
        public virtual string pickerName
        {
            get { return _pickerName; }
            set { _pickerName = value; }
        }

        private string _pickerTel;

        public virtual string pickerTel
        {
            get { return _pickerTel; }
            set { _pickerTel = value; }
        }
        public long? appointmentplanUid { get; set; }
    }
}
