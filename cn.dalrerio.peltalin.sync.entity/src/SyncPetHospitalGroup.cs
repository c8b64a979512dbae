/*
 * Holds one row of a named group that points to a product and its price: groupName, productUid and
 * productName, a numUnit string, a Decimal sellPrice and an Int32 enable value, plus nullable
 * creation and update times. Every property is a virtual wrapper over a private field, and nothing
 * here derives or checks a value.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    //[SYS_ADD_ENTITY|2019-10-14 09:46:58]
    [System.SerializableAttribute()]
    public class SyncPetHospitalGroup : Entity
    {
        #region Properties
        //ORG PROP|MODIFY|2019-10-14 15:21:02|long uid|uid
        //ORG PROP|MODIFY|2019-10-14 15:21:02|long userId|userId
        //ORG PROP|MODIFY|2019-10-14 15:21:02|string groupName|groupName
        //ORG PROP|MODIFY|2019-10-14 15:21:02|long productUid|productUid
        //ORG PROP|MODIFY|2019-10-14 15:21:02|string productName|productName
        //ORG PROP|MODIFY|2019-10-14 15:21:02|string numUnit|numUnit
        //ORG PROP|MODIFY|2019-10-14 15:21:02|decimal sellPrice|sellPrice
        // ORG PROP|ADD|2019-10-14 16:39:02|int enable|int enable
        //ORG PROP|MODIFY|2019-10-14 15:21:02|DateTime? createdDateTime|createdDateTime
        //ORG PROP|MODIFY|2019-10-14 15:21:02|DateTime? updatedDateTime|updatedDateTime

        private Int64 _uid;

        private Int64 _userId;

        private String _groupName;

        private Int64 _productUid;

        /// <summary>
        /// Stored separately from productUid; this class does not look the name up, so it keeps
        /// whatever was assigned.
        /// </summary>
        private String _productName;

        private String _numUnit;

        /// <summary>
        /// Decimal keeps values like 0.1 + 0.2 exactly 0.3, with no binary rounding error; no
        /// currency or scale is enforced.
        /// </summary>
        private Decimal _sellPrice;

        /// <summary>
        /// An Int32 rather than a bool, 0 until assigned.
        /// </summary>
        private Int32 _enable;

        /// <summary>
        /// Both timestamps are nullable and stay null until set; nothing here fills them in.
        /// </summary>
        private Nullable<DateTime> _createdDateTime;

        private Nullable<DateTime> _updatedDateTime;
        public virtual Int64 uid
        {
            get { return _uid; }
            set { _uid = value; }
        }
        public virtual Int64 userId
        {
            get { return _userId; }
            set { _userId = value; }
        }
        public virtual String groupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }
        public virtual Int64 productUid
        {
            get { return _productUid; }
            set { _productUid = value; }
        }
        public virtual String productName
        {
            get { return _productName; }
            set { _productName = value; }
        }
        public virtual String numUnit
        {
            get { return _numUnit; }
            set { _numUnit = value; }
        }
        public virtual Decimal sellPrice
        {
            get { return _sellPrice; }
            set { _sellPrice = value; }
        }
        public virtual Int32 enable {
            get { return _enable; }
            set { _enable = value; }
        }
        public virtual Nullable<DateTime> createdDateTime
        {
            get { return _createdDateTime; }
            set { _createdDateTime = value; }
        }
        public virtual Nullable<DateTime> updatedDateTime
        {
            get { return _updatedDateTime; }
            set { _updatedDateTime = value; }
        }
        #endregion
    }
}
