/*
 * Configures a tiered discount promotion on top of PromotionRuleConfiguration: a list of tier
 * items, the uid of the product selection rule, int codes for the discount criterion and method,
 * and an optional per-product limit. Its one piece of logic overrides couponToTimes to return a
 * constant.
 */
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PromotionGradientDiscount : PromotionRuleConfiguration
    {
        /// <summary>
        /// Starts as an empty list, so tiers can be added without a null check; nothing here sorts
        /// the tiers by their required value.
        /// </summary>
        private IList<PromotionGradientDiscountItem> promotionGradientDiscountItems = new List<PromotionGradientDiscountItem>();

        private long promotionProductSelectionRuleUid;

        private int discountCriteria;

        private long uid;

        private int discountMethod;

        private int? limitSameProduct;

        public virtual IList<PromotionGradientDiscountItem> PromotionGradientDiscountItems { get { return promotionGradientDiscountItems; } set { promotionGradientDiscountItems = value; } }

        public virtual long PromotionProductSelectionRuleUid { get { return promotionProductSelectionRuleUid; } set { promotionProductSelectionRuleUid = value; } }

        public virtual int DiscountCriteria { get { return discountCriteria; } set { discountCriteria = value; } }

        public virtual long Uid { get { return uid; } set { uid = value; } }

        public virtual int DiscountMethod { get { return discountMethod; } set { discountMethod = value; } }

        public virtual int? LimitSameProduct { get { return limitSameProduct; } set { limitSameProduct = value; } }


        /// <summary>
        /// Returns int.MaxValue, the largest int, whatever the tiers or LimitSameProduct hold.
        /// </summary>
        public override int couponToTimes()
        {
            return int.MaxValue;
        }

    }
}
