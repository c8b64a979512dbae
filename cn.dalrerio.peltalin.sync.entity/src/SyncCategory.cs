/*
 * Holds one product category record for an account: its own uid, the parent it hangs under, its
 * name, an enable flag, a sort order, timestamps, a type and a raw-material flag. All fields are
 * nullable, and the properties store values as given, with no checks and no links to other rows.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Category node; parentUid links to another category's uid to build the tree.
    /// </summary>
    public class SyncCategory : Entity
    {
        private int? _userId;
        private long? _uid;
        /// <summary>
        /// Nothing here stops parentUid from equalling uid or forming a loop through other
        /// categories, so a walk up the tree by parentUid can cycle if the data holds one.
        /// </summary>
        private long? _parentUid;
        private string _name;
        private int? _enable;
        private int? _categoryOrder;
        /// <summary>
        /// Nullable DateTime, so an unset time stays null rather than DateTime.MinValue.
        /// </summary>
        private DateTime? _createdDatetime;
        private DateTime? _updatedDatetime;
        /// <summary>
        /// Short flags; isRawMeterial is spelled this way throughout.
        /// </summary>
        private short? _categoryType;
        private short? _isRawMeterial;

        public virtual int? userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public virtual long? uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        public virtual long? parentUid
        {
            get { return _parentUid; }
            set { _parentUid = value; }
        }

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// 是否启用([n]NotActive\[y]Active)
        /// </summary>
        public virtual int? enable
        {
            get { return _enable; }
            set { _enable = value; }
        }

        /// <summary>
        /// Nullable, so sorting must place categories with no order value.
        /// </summary>
        public virtual int? categoryOrder
        {
            get { return _categoryOrder; }
            set { _categoryOrder = value; }
        }

        public virtual DateTime? createdDatetime
        {
            get { return _createdDatetime; }
            set { _createdDatetime = value; }
        }

        public virtual DateTime? updatedDatetime
        {
            get { return _updatedDatetime; }
            set { _updatedDatetime = value; }
        }

        /// <summary>
        /// Held as short?, unlike the int? enable flag, so comparisons use a short, and null means
        /// the record leaves the type unset.
        /// </summary>
        public virtual short? categoryType
        {
            get { return _categoryType; }
            set { _categoryType = value; }
        }

        public virtual short? isRawMeterial
        {
            get { return _isRawMeterial; }
            set { _isRawMeterial = value; }
        }
    }
}
