/*
 * Holds a cashier record: user id, job number, name, password, phone, an enable flag, front- and
 * back-office permission codes, created and updated timestamps, and a uid. Every member is either
 * nullable or a string, so a freshly constructed instance has all members null. Each property
 * passes values straight to its field without validation or conversion.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncCashier : Entity
    {
        private int? _userId;
        private String _jobNumber;
        private String _name;
        private String _password;
        private String _tel;
        private int? _enable;
        private int? _authFrontend;
        private int? _authBackend;
        private DateTime? _createdDatetime;
        private DateTime? _updatedDatetime;

        /// <summary>
        /// Declaring any other constructor would remove the implicit parameterless one, so this
        /// explicit empty constructor keeps new SyncCashier() compiling. It leaves every field
        /// null.
        /// </summary>
        public SyncCashier()
        {
            
        }

        public virtual int? userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public virtual String jobNumber
        {
            get { return _jobNumber; }
            set { _jobNumber = value; }
        }

        public virtual String name
        {
            get { return _name; }
            set { _name = value; }
        }
     
        public virtual String password
        {
            get { return _password; }
            set { _password = value; }
        }
     
        public virtual String tel
        {
            get { return _tel; }
            set { _tel = value; }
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
        /// 前台权限
        /// </summary>
        public virtual int? authFrontend
        {
            get { return _authFrontend; }
            set { _authFrontend = value; }
        }
     
        /// <summary>
        /// 后台权限
        /// </summary>
        public virtual int? authBackend
        {
            get { return _authBackend; }
            set { _authBackend = value; }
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
        /// The uid field and its property are declared after the others but behave the same way:
        /// null until assigned.
        /// </summary>
        private long? _uid;
        public virtual long? uid
        {
            get { return _uid; }
            set { _uid = value; }
        }
    }
}
