/*
 * Stores a brand name keyed by a userId and uid pair; each virtual property only reads and writes
 * its backing field.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Product brand, identified by userId and uid.
    /// </summary>
    public class SyncProductBrand : Entity
    {
        /// <summary>
        /// Both keys are non-nullable, so an unset one reads as 0, while name starts as null.
        /// </summary>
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

    }

}
