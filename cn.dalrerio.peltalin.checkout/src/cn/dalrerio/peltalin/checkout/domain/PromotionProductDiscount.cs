/*
 * Holds a per-product discount entry: the product uid, a discount value, an optional discount
 * price and type, and an optional link to a product selection rule. It carries no logic of its
 * own.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PromotionProductDiscount
    {
        private long productUid;

        /// <summary>
        /// This is not nullable, so an unset discount reads as 0. DiscountPrice and DiscountType
        /// below can be null and need a check before use.
        /// </summary>
        private decimal discount;

        private decimal? discountPrice;

        private int? discountType;


        /// <summary>
        /// Null when the entry is not tied to any selection rule.
        /// </summary>
        private long? promotionProductSelectionRuleUid;

        public virtual long ProductUid
        {
            get
            {
                return productUid;
            }
            set { productUid = value; }
        }

        public virtual decimal Discount
        {
            get
            {
                return discount;
            }
            set { this.discount = value; }
        }

        public virtual decimal? DiscountPrice
        {
            get
            {
                return discountPrice;
            }
            set { discountPrice = value; }
        }

        public virtual int? DiscountType
        {
            get
            {
                return discountType;
            }
            set { discountType = value; }
        }


        public virtual long? PromotionProductSelectionRuleUid
        {
            get
            {
                return promotionProductSelectionRuleUid;
            }
            set { promotionProductSelectionRuleUid = value; }
        }
    }
}
