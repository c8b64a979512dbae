/*
 * Holds a point-rule record for a customer category with two multipliers, normal and birthday, and
 * a dayRange count. All six properties are nullable, virtual and start as null, and their setters
 * store whatever they receive.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncCustomerCategoryPointRule : Entity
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

        private decimal? _nomalMultiple = null;
        public virtual decimal? nomalMultiple
        {
            get { return this._nomalMultiple; }
            set { this._nomalMultiple = value; }
        }

        /// <summary>
        /// Kept apart from nomalMultiple; choosing which one applies is left to the caller.
        /// </summary>
        private decimal? _birthdayMultiple = null;
        public virtual decimal? birthdayMultiple
        {
            get { return this._birthdayMultiple; }
            set { this._birthdayMultiple = value; }
        }

        /// <summary>
        /// Nullable integer with no bounds check; a null here differs from zero.
        /// </summary>
        private Int32? _dayRange = null;
        public virtual Int32? dayRange
        {
            get { return this._dayRange; }
            set { this._dayRange = value; }
        }


    }

}
