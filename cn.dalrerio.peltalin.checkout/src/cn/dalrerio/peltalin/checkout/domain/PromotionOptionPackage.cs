/*
 * Describes one option package within a combo group: an option quantity, the combos offered, and
 * the product redemptions attached. Both lists start empty. Clone makes a shallow copy.
 */
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PromotionOptionPackage
    {
        private long uid;

        /// <summary>
        /// Starts at zero rather than null, but the setter can still store null.
        /// </summary>
        private decimal? optionQuantity = decimal.Zero;

        private IList<PromotionCombo> promotionCombos = new List<PromotionCombo>();

        private IList<PromotionProductRedemptionNew> promotionProductRedemptions = new List<PromotionProductRedemptionNew>();

        public virtual long Uid
        {
            get
            {
                return uid;
            }
            set { uid = value; }
        }

        public virtual decimal? OptionQuantity
        {
            get
            {
                return optionQuantity;
            }
            set { optionQuantity = value; }
        }

        public virtual IList<PromotionCombo> PromotionCombos
        {
            get
            {
                return promotionCombos;
            }
            set { promotionCombos = value; }
        }

        public virtual IList<PromotionProductRedemptionNew> PromotionProductRedemptions
        {
            get
            {
                return promotionProductRedemptions;
            }
            set { promotionProductRedemptions = value; }
        }

        /// <summary>
        /// The copy shares both lists with the original, so adding a combo through one also changes
        /// the other.
        /// </summary>
        public PromotionOptionPackage Clone()
        {
            return MemberwiseClone() as PromotionOptionPackage;
        }
    }
}
