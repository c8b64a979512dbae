/*
 * Assigns one product to one product tag under a userId, stamped with the time the link was
 * created.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductTagMapping : Entity
    {
        private int _userId;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        private long _productUid;

        public virtual long productUid
        {
            get { return _productUid; }
            set { _productUid = value; }
        }

        /// <summary>
        /// The class enforces no uniqueness, so the same product and tag pair can appear in several
        /// instances.
        /// </summary>
        private long _productTagUid;

        public virtual long productTagUid
        {
            get { return _productTagUid; }
            set { _productTagUid = value; }
        }

        private DateTime _createdDateTime;

        public virtual DateTime createdDateTime
        {
            get { return _createdDateTime; }
            set { _createdDateTime = value; }
        }
    }
}
