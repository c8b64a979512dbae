/*
 * Describes a gift package with a uid, an owning userId, a name, a sell price and a showInRShop
 * indicator, all nullable and starting as null.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncGiftPackage : Entity
    {
        private long? _uid = null;
        public virtual long? uid
        {
            get { return this._uid; }
            set { this._uid = value; }
        }

        private Int32? _userId = null;
        public virtual Int32? userId
        {
            get { return this._userId; }
            set { this._userId = value; }
        }

        private string _name = null;
        public virtual string name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        /// <summary>
        /// Decimal keeps the price exact; the setter accepts any value, negative included.
        /// </summary>
        private decimal? _sellPrice = null;
        public virtual decimal? sellPrice
        {
            get { return this._sellPrice; }
            set { this._sellPrice = value; }
        }

        /// <summary>
        /// An Int32 rather than bool, so any integer, not just 0 or 1, can be stored.
        /// </summary>
        private Int32? _showInRShop = null;
        public virtual Int32? showInRShop
        {
            get { return this._showInRShop; }
            set { this._showInRShop = value; }
        }

    }

}
