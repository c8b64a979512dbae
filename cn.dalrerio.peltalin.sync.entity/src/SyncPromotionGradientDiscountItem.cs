/*
 * One tier of a gradient discount, referenced by promotiongradientdiscountUid, pairing a
 * requireQuantity value with a discount and two optional amounts. The ids, requireQuantity and
 * discount are non-nullable and start at zero; deductAmount and specialAmount start as null.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionGradientDiscountItem : Entity
    {
        private long _uid = new long();
        public virtual long uid
        {
            get { return this._uid; }
            set { this._uid = value; }
        }

        private int _userId = new int();
        public virtual int userId
        {
            get { return this._userId; }
            set { this._userId = value; }
        }

        private long _promotiongradientdiscountUid = new long();
        public virtual long promotiongradientdiscountUid
        {
            get { return this._promotiongradientdiscountUid; }
            set { this._promotiongradientdiscountUid = value; }
        }

        /// <summary>
        /// Decimal, so a fractional requirement fits; nothing here orders the tiers or checks that
        /// their values rise.
        /// </summary>
        private decimal _requireQuantity = new decimal();
        public virtual decimal requireQuantity
        {
            get { return this._requireQuantity; }
            set { this._requireQuantity = value; }
        }

        private decimal _discount = new decimal();
        public virtual decimal discount
        {
            get { return this._discount; }
            set { this._discount = value; }
        }

        /// <summary>
        /// Nullable, so a tier without this amount reads null, which stays apart from a real zero.
        /// </summary>
        private decimal? _deductAmount = null;
        public virtual decimal? deductAmount
        {
            get { return this._deductAmount; }
            set { this._deductAmount = value; }
        }

        private decimal? _specialAmount = null;
        public virtual decimal? specialAmount
        {
            get { return this._specialAmount; }
            set { this._specialAmount = value; }
        }

    }

}
