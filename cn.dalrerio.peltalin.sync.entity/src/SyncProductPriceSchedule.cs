/*
 * Header record of a price schedule with identity fields id, userId and uid, an optional
 * cashierUid, an optional executionTime, two optional counts and a remark. The three identity
 * fields are non-nullable and start at zero; the rest start as null.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductPriceSchedule : Entity
    {

        private int _id = new int();
        public virtual int id
        {
            get { return this._id; }
            set { this._id = value; }
        }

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

        private long? _cashierUid = null;
        public virtual long? cashierUid
        {
            get { return this._cashierUid; }
            set { this._cashierUid = value; }
        }

        /// <summary>
        /// Nullable, so a schedule without a set time reads null; nothing here triggers anything at
        /// that time.
        /// </summary>
        private DateTime? _executionTime = null;
        public virtual DateTime? executionTime
        {
            get { return this._executionTime; }
            set { this._executionTime = value; }
        }

        /// <summary>
        /// Only stored; no code here counts stores or keeps this in step with other records.
        /// </summary>
        private int? _storeNum = null;
        public virtual int? storeNum
        {
            get { return this._storeNum; }
            set { this._storeNum = value; }
        }

        private int? _productNum = null;
        public virtual int? productNum
        {
            get { return this._productNum; }
            set { this._productNum = value; }
        }

        private string _remark = null;
        public virtual string remark
        {
            get { return this._remark; }
            set { this._remark = value; }
        }


    }

}
