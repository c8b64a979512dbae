/*
 * Pairs one guider uid with one guider tag uid and records when the pairing was created, with no
 * key or uniqueness check of its own.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncGuiderTagMapping : Entity
    {
        private long _guiderUid;

        public virtual long guiderUid
        {
            get { return _guiderUid; }
            set { _guiderUid = value; }
        }

        private long _guiderTagUid;

        public virtual long guiderTagUid
        {
            get { return _guiderTagUid; }
            set { _guiderTagUid = value; }
        }

        /// <summary>
        /// Non-nullable, so an unset time reads as DateTime.MinValue.
        /// </summary>
        private DateTime _createdDateTime;

        public virtual DateTime createdDateTime
        {
            get { return _createdDateTime; }
            set { _createdDateTime = value; }
        }
    }
}
