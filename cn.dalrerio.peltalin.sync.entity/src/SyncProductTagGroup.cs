/*
 * Describes a product tag group with an owner userId, a uid, a name, a sort position and a group
 * type. Unlike the customer tag group, groupType here is a non-nullable short that starts at zero,
 * so an unset type reads 0.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductTagGroup : Entity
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
        /// Nullable; an unset position reads null, not zero.
        /// </summary>
        private int? _orderIndex = null;
        public virtual int? orderIndex
        {
            get { return this._orderIndex; }
            set { this._orderIndex = value; }
        }

        private short _groupType = new Int16();
        public virtual short groupType
        {
            get { return this._groupType; }
            set { this._groupType = value; }
        }

    }

}
