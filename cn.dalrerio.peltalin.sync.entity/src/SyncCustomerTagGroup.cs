/*
 * Describes a customer tag group with an owner userId, a uid, a display name, a sort position and
 * two short flags. userId and uid are non-nullable and start at zero, while the other fields start
 * as null.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncCustomerTagGroup : Entity
    {
        private int _userId = new Int32();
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

        private string _name = null;
        public virtual string name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        /// <summary>
        /// Nullable, so a group with no set position reads back null rather than zero; nothing here
        /// sorts by it.
        /// </summary>
        private int? _orderIndex = null;
        public virtual int? orderIndex
        {
            get { return this._orderIndex; }
            set { this._orderIndex = value; }
        }
        private short? _groupType  = null;
    
        public virtual short? groupType
        {
            get { return this._groupType; }
            set { this._groupType = value; }
        }


        /// <summary>
        /// Short rather than bool; no value range is enforced.
        /// </summary>
        private short? _isRequired = null;
    
        public virtual short? isRequired
        {
            get { return this._isRequired; }
            set { this._isRequired = value; }
        }

    }

}
