/*
 * One line of a gift package, tied to its parent through giftPackageUid, naming the gift by
 * giftType, giftUserId and giftUid with a quantity. The parent link, type and quantity are
 * non-nullable and start at zero, so an unset item still reads as package 0 with quantity 0.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncGiftPackageItem : Entity
    {
        private Int32? _userId = null;
        public virtual Int32? userId
        {
            get { return this._userId; }
            set { this._userId = value; }
        }

        private long _giftPackageUid = new long();
        public virtual long giftPackageUid
        {
            get { return this._giftPackageUid; }
            set { this._giftPackageUid = value; }
        }

        private long _giftType = new long();
        public virtual long giftType
        {
            get { return this._giftType; }
            set { this._giftType = value; }
        }

        private long? _giftUserId = null;
        public virtual long? giftUserId
        {
            get { return this._giftUserId; }
            set { this._giftUserId = value; }
        }

        private long? _giftUid = null;
        public virtual long? giftUid
        {
            get { return this._giftUid; }
            set { this._giftUid = value; }
        }

        /// <summary>
        /// Decimal, so fractional quantities can be stored; no check rejects zero or negatives.
        /// </summary>
        private decimal _quantity = new decimal();
        public virtual decimal quantity
        {
            get { return this._quantity; }
            set { this._quantity = value; }
        }

    }

}
