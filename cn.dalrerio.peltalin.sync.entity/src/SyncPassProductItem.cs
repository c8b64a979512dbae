/*
 * Links a pass product, through passProductUid, to a product uid, with an optional times count.
 * Every property is a virtual wrapper over a private field of the same type, and nothing checks
 * the values.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncPassProductItem : Entity
    {
        #region Properties
        //ORG PROP|MODIFY|2019-06-28 16:24:12|long uid|uid
        //ORG PROP|MODIFY|2019-06-28 16:24:12|long userId|userId
        //ORG PROP|MODIFY|2019-06-28 16:24:12|long passProductUid|passProductUid
        //ORG PROP|MODIFY|2019-06-28 16:24:12|long productUid|productUid
        //ORG PROP|MODIFY|2019-06-28 16:24:12|int? times|times
        //ORG PROP|MODIFY|2019-06-28 16:24:12|DateTime createdDatetime|createdDatetime
        //ORG PROP|MODIFY|2019-06-28 16:24:12|DateTime? updatedDatetime|updatedDatetime

        private Int64 _uid;

        private Int64 _userId;

        /// <summary>
        /// Holds the related pass product's uid; it is stored independently of userId, so the pair
        /// is not checked for consistency.
        /// </summary>
        private Int64 _passProductUid;

        private Int64 _productUid;

        /// <summary>
        /// Null when no count is stored, which differs from an explicit 0; nothing here keeps the
        /// value non-negative.
        /// </summary>
        private Nullable<int> _times;

        /// <summary>
        /// Not nullable, so an unset instance holds DateTime.MinValue, while updatedDatetime stays
        /// null until set.
        /// </summary>
        private DateTime _createdDatetime;

        private Nullable<DateTime> _updatedDatetime;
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
        public virtual Int64 passProductUid
        {
            get { return _passProductUid; }
            set { _passProductUid = value; }
        }
        public virtual Int64 productUid
        {
            get { return _productUid; }
            set { _productUid = value; }
        }
        public virtual Nullable<int> times
        {
            get { return _times; }
            set { _times = value; }
        }
        public virtual DateTime createdDatetime
        {
            get { return _createdDatetime; }
            set { _createdDatetime = value; }
        }
        public virtual Nullable<DateTime> updatedDatetime
        {
            get { return _updatedDatetime; }
            set { _updatedDatetime = value; }
        }
        #endregion
    }
}
