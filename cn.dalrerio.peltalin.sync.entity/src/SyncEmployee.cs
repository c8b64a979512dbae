/*
 * Holds one employee's data as a serializable Entity. Most properties are virtual and read and
 * write a public underscore field directly, so a write through either the field or the property
 * shows up in the other. The remaining members are plain non-virtual auto-properties. Nullable
 * members stay null until a value is assigned.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncEmployee : Entity
    {
        /// <summary>
        /// Each public underscore field backs the virtual property that follows it; a subclass that
        /// overrides the property does not change what the field itself holds.
        /// </summary>
        public long _userId;
        public virtual long userId {
            get { return _userId; }
            set { _userId = value; }
        }
        public long _uid;
        public virtual long uid {
            get { return _uid; }
            set { _uid = value; }
        }
        public string _jobNumber;
        public virtual string jobNumber {
            get { return _jobNumber; }
            set { _jobNumber = value; }
        }
        public int _type;
        public virtual int type {
            get { return _type; }
            set { _type = value; }
        }
        public string _name;
        public virtual string name {
            get { return _name; }
            set { _name = value; }
        }
        public string _tel;
        public virtual string tel {
            get { return _tel; }
            set { _tel = value; }
        }
        public int? _enable;
        public virtual int? enable {
            get { return _enable; }
            set { _enable = value; }
        }
        public DateTime? _createdDatetime;
        public virtual DateTime? createdDatetime {
            get { return _createdDatetime; }
            set { _createdDatetime = value; }
        }
        public DateTime? _updatedDatetime;
        public virtual DateTime? updatedDatetime {
            get { return _updatedDatetime; }
            set { _updatedDatetime = value; }
        }
        //[SYS_ADD_COLUMN|2019-10-14 09:43:29]
        public int? lowestDiscount { get; set; }
        /// <summary>
        /// Unlike the members above, this pair are non-virtual auto-properties with hidden storage,
        /// and both start as null.
        /// </summary>
        public decimal? lowestDiscountPrice { get; set; }
        //[SYS_ADD_COLUMN END]
        public virtual Int64? cashierUid { get { return _cashierUid; } set { _cashierUid = value; } }
        public Int64? _cashierUid;
        public virtual Int64? guiderUid { get { return _guiderUid; } set { _guiderUid = value; } }
        public Int64? _guiderUid;
        //[SYS_ADD_COLUMN|2020-09-11 16:47:16]
        public long? employeeRoleUid { get; set; }
        //[SYS_ADD_COLUMN END]
    }
}
