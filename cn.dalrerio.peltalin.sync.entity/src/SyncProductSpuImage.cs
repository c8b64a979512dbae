/*
 * Holds an image tied to an spu string, with a path and an isCover marker. Every member can be
 * null, including userId and uid, so a new instance holds only nulls until its fields are
 * assigned. Properties are virtual wrappers over private fields.
 */
using System;

using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]

    public class SyncProductSpuImage : Entity
    {
        #region Properties
        //ORG PROP|MODIFY|2023-02-23 22:00:00|int? userId|userId
        //ORG PROP|MODIFY|2023-02-23 22:00:00|long? uid|uid
        //ORG PROP|MODIFY|2023-02-23 22:00:00|string spu|spu
        //ORG PROP|MODIFY|2023-02-23 22:00:00|sbyte? isCover|isCover
        //ORG PROP|MODIFY|2023-02-23 22:00:00|string path|path
        //ORG PROP|MODIFY|2023-02-23 22:00:00|DateTime? createdDatetime|createdDatetime
        //ORG PROP|MODIFY|2023-02-23 22:00:00|DateTime? updatedDatetime|updatedDatetime

        private Nullable<Int32> _userId;

        private Nullable<Int64> _uid;

        private String _spu;

        /// <summary>
        /// A nullable SByte, so it can hold -128 to 127 or null; nothing here limits it to 0 and 1.
        /// </summary>
        private Nullable<SByte> _isCover;

        /// <summary>
        /// Stored as given; nothing here checks or normalizes the path.
        /// </summary>
        private String _path;

        private Nullable<DateTime> _createdDatetime;

        private Nullable<DateTime> _updatedDatetime;
        /// <summary>
        /// Unlike most of these classes, userId and uid are nullable here, so code that compares
        /// keys has to handle null.
        /// </summary>
        public virtual Nullable<Int32> userId
        {
            get { return _userId; }
            set { _userId = value; }
        }
        public virtual Nullable<Int64> uid
        {
            get { return _uid; }
            set { _uid = value; }
        }
        public virtual String spu
        {
            get { return _spu; }
            set { _spu = value; }
        }
        public virtual Nullable<SByte> isCover
        {
            get { return _isCover; }
            set { _isCover = value; }
        }
        public virtual String path
        {
            get { return _path; }
            set { _path = value; }
        }
        public virtual Nullable<DateTime> createdDatetime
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
