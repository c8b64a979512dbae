/*
 * Describes one product entry in a combo promotion: the product, its quantity, the group and
 * option package it belongs to, and an optional extra charge. Clone gives an independent copy.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PromotionCombo
    {
        private long uid;

        private long productUid;

        private long groupUid;

        private decimal productQuantity;

        private long promotionOptionPackageUid;

        private decimal? additionMoney;

        public virtual decimal ProductQuantity { get { return productQuantity; } set { productQuantity = value; } }

        public virtual long Uid { get { return uid; } set { uid = value; } }

        public virtual long ProductUid { get { return productUid; } set { productUid = value; } }

        public virtual long GroupUid { get { return groupUid; } set { groupUid = value; } }

        public virtual long PromotionOptionPackageUid { get { return promotionOptionPackageUid; } set { promotionOptionPackageUid = value; } }

        public virtual decimal? AdditionMoney { get { return additionMoney; } set { additionMoney = value; } }

        /// <summary>
        /// MemberwiseClone always returns an object of this same runtime type, so the as cast does
        /// not yield null here. Every field is a value type or nullable value type, so the copy
        /// shares nothing with the original.
        /// </summary>
        public PromotionCombo Clone()
        {
            return this.MemberwiseClone() as PromotionCombo;
        }
    }
}
