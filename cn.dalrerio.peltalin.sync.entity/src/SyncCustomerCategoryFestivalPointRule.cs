/*
 * Holds one point-rule record for a customer category, keyed by userId and uid and linked through
 * categoryUid, with a multiplier and a begin/end date window. Every field is nullable and starts
 * as null, so an unset value stays distinguishable from zero.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncCustomerCategoryFestivalPointRule : Entity
    {
        private Int32? _userId = null;
        public virtual Int32? userId
        {
            get { return this._userId; }
            set { this._userId = value; }
        }

        private long? _uid = null;
        public virtual long? uid
        {
            get { return this._uid; }
            set { this._uid = value; }
        }

        private long? _categoryUid = null;
        public virtual long? categoryUid
        {
            get { return this._categoryUid; }
            set { this._categoryUid = value; }
        }

        /// <summary>
        /// Stored as given; nothing here checks its sign or scale, and no points are computed in
        /// this class.
        /// </summary>
        private decimal? _multiple = null;
        public virtual decimal? multiple
        {
            get { return this._multiple; }
            set { this._multiple = value; }
        }

        private DateTime? _beginDate = null;
        public virtual DateTime? beginDate
        {
            get { return this._beginDate; }
            set { this._beginDate = value; }
        }

        private DateTime? _endDate = null;
        public virtual DateTime? endDate
        {
            get { return this._endDate; }
            set { this._endDate = value; }
        }

    }

}
