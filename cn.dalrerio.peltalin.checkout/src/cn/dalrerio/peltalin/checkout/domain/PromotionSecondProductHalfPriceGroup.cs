/*
 * Describes a second-product discount rule configuration: an optional discount, an optional
 * maximum discountable quantity, an optional same-product flag, an optional selection-rule link,
 * and a list of product entries that starts empty. Its couponToTimes override turns the maximum
 * quantity into a usage count. When the maximum is unset, it returns int.MaxValue.
 */
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PromotionSecondProductHalfPriceGroup : PromotionRuleConfiguration
    {
        private long uid;

        private decimal? secondProductDiscount;

        /// <summary>
        /// Read by couponToTimes. Null there means there is no cap.
        /// </summary>
        private decimal? promotionRuleMaxDiscountableQuantity;

        private int? limitSameProduct;

        private long? promotionProductSelectionRuleUid;

        private IList<PromotionSecondProductHalfPrice> promotionSecondProductHalfPrices = new List<PromotionSecondProductHalfPrice>();

        public virtual decimal? SecondProductDiscount
        {
            get
            {
                return secondProductDiscount;
            }
            set { secondProductDiscount = value; }
        }

        public virtual IList<PromotionSecondProductHalfPrice> PromotionSecondProductHalfPrices
        {
            get
            {
                return promotionSecondProductHalfPrices;
            }
            set { promotionSecondProductHalfPrices = value; }
        }

        public virtual long Uid
        {
            get
            {
                return uid;
            }
            set { uid = value; }
        }

        public virtual decimal? PromotionRuleMaxDiscountableQuantity
        {
            get
            {
                return promotionRuleMaxDiscountableQuantity;
            }
            set { promotionRuleMaxDiscountableQuantity = value; }
        }

        public virtual int? LimitSameProduct
        {
            get
            {
                return limitSameProduct;
            }
            set { limitSameProduct = value; }
        }

        public virtual long? PromotionProductSelectionRuleUid
        {
            get
            {
                return promotionProductSelectionRuleUid;
            }
            set { promotionProductSelectionRuleUid = value; }
        }

        /// <summary>
        /// The decimal-to-int cast drops the fraction, so 2.7 gives 2. A value outside the int
        /// range throws OverflowException.
        /// </summary>
        public override int couponToTimes()
        {
            return !this.promotionRuleMaxDiscountableQuantity.HasValue ? int.MaxValue : (int)promotionRuleMaxDiscountableQuantity.Value;
        }
    }
}
