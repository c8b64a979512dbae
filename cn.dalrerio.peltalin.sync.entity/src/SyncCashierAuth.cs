/*
 * Holds one cashier permission row: which permission (authUid) a cashier (cashierUid) has under an
 * account (userId), whether it is enabled, and when it was created and updated. Every field is
 * nullable and stored as given, with plain get/set properties and no checks.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 收银员权限 entity
    /// </summary>
    public class SyncCashierAuth : Entity
    {
        private long? _uid;
        private int? _userId;
        /// <summary>
        /// Holds the same value as SyncCashier.uid, so rows of the two classes join on it; nothing
        /// here checks that the cashier exists.
        /// </summary>
        private long? _cashierUid;
        private long? _authUid;
        /// <summary>
        /// A nullable int, so an unset value stays null rather than reading as 0, and null is kept
        /// apart from either enable state.
        /// </summary>
        private int? _enable;
        /// <summary>
        /// Nullable DateTime, so an unset time stays null instead of reading as DateTime.MinValue;
        /// code that sorts or compares by these times has to handle null.
        /// </summary>
        private DateTime? _createdDatetime;
        private DateTime? _updatedDatetime;

        /// <summary>
        /// 序号
        /// </summary>
        public virtual long? uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        /// <summary>
        /// 对应用户序号
        /// </summary>
        public virtual int? userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        /// <summary>
        /// 收银员编号
        /// </summary>
        public virtual long? cashierUid
        {
            get { return _cashierUid; }
            set { _cashierUid = value; }
        }

        /// <summary>
        /// 权限编号
        /// </summary>
        public virtual long? authUid
        {
            get { return _authUid; }
            set { _authUid = value; }
        }

        /// <summary>
        /// 是否启用([n]NotActive\[y]Active)
        /// </summary>
        public virtual int? enable
        {
            get { return _enable; }
            set { _enable = value; }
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
    }
}
