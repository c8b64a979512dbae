/*
 * Holds a vip period for a user: id, userId, vipTypeNumber, a start and end datetime and a
 * sysUpdateTime. Every field is a nullable virtual property starting as null.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncVipUser : Entity
    {
        private long? _id = null;
        public virtual long? id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        private long? _userId = null;
        public virtual long? userId
        {
            get { return this._userId; }
            set { this._userId = value; }
        }

        private long? _vipTypeNumber = null;
        public virtual long? vipTypeNumber
        {
            get { return this._vipTypeNumber; }
            set { this._vipTypeNumber = value; }
        }

        /// <summary>
        /// Both ends are nullable and unchecked, so a missing or reversed range is accepted as
        /// given.
        /// </summary>
        private DateTime? _startDatetime = null;
        public virtual DateTime? startDatetime
        {
            get { return this._startDatetime; }
            set { this._startDatetime = value; }
        }

        private DateTime? _endDatetime = null;
        public virtual DateTime? endDatetime
        {
            get { return this._endDatetime; }
            set { this._endDatetime = value; }
        }

        /// <summary>
        /// Stored as given; no code here updates it when other fields change.
        /// </summary>
        private DateTime? _sysUpdateTime = null;
        public virtual DateTime? sysUpdateTime
        {
            get { return this._sysUpdateTime; }
            set { this._sysUpdateTime = value; }
        }

        

    }

}
