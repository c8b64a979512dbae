/*
 * Header of a gradient discount tied to a promotion rule through promotionRuleUid and optionally
 * to a product-selection rule, with discount and preferential type codes and an optional
 * limitSameProduct. The non-nullable ids and codes start at zero, and the two optional members
 * start as null.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionGradientDiscount : Entity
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

        private long _promotionRuleUid = new long();
        public virtual long promotionRuleUid
        {
            get { return this._promotionRuleUid; }
            set { this._promotionRuleUid = value; }
        }

        private long? _promotionProductSelectionRuleUid = null;
        public virtual long? promotionProductSelectionRuleUid
        {
            get { return this._promotionProductSelectionRuleUid; }
            set { this._promotionProductSelectionRuleUid = value; }
        }

        private Int16 _discountType = new Int16();
        public virtual Int16 discountType
        {
            get { return this._discountType; }
            set { this._discountType = value; }
        }

      

        /// <summary>
        /// The backing member is itself a private auto-property, so preferentialType reads and
        /// writes through that property's hidden field; it starts at zero.
        /// </summary>
        private short _preferentialType { get; set; }
        public virtual short preferentialType
        {
            get { return this._preferentialType; }
            set { this._preferentialType = value; }
        }

        /// <summary>
        /// Declared without a modifier, so it is private; as an int? it starts as null.
        /// </summary>
        int? _limitSameProduct;

        public virtual int? limitSameProduct
        {
            get { return this._limitSameProduct; }
            set { this._limitSameProduct = value; }
        }
    }

}
