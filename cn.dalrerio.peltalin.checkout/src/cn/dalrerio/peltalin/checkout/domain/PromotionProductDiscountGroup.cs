/*
 * Extends PromotionRuleConfiguration with a growing list of PromotionProductDiscount entries and
 * two optional settings that are stored here but not interpreted.
 */
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.domain
{
    /**
     * 根对象：满折满减规则
     * 不是映射的单张表。
     * 由多张小表构成，关系是 A has a B。
     * 不算继承。
     * 这个类型的对象虽然不存数据库，但是提供了满折满减规则所需要的所有信息。由多张小表的 hibernate 对象构成。
     * 
     */
    public class PromotionProductDiscountGroup : PromotionRuleConfiguration
    {
        private decimal? maxDiscountableQuantity = null;

        private int? discountHighPriceProductFirst;


        /// <summary>
        /// Appends to whatever list PromotionProductDiscounts holds at the moment, so entries keep
        /// insertion order and duplicates are allowed; a null list throws.
        /// </summary>
        public virtual void addPromotionProductDiscount(PromotionProductDiscount promotionProductDiscount)
        {
            promotionProductDiscounts.Add(promotionProductDiscount);
        }

        /// <summary>
        /// The inherited Clone&lt;T&gt; copies this reference as is, so a clone and its source
        /// share one list and an addition to either shows up in both.
        /// </summary>
        private List<PromotionProductDiscount> promotionProductDiscounts =
            new List<PromotionProductDiscount>();

        public virtual List<PromotionProductDiscount> PromotionProductDiscounts
        {
            get { return promotionProductDiscounts; }
            set { promotionProductDiscounts = value; }
        }

        public virtual decimal? MaxDiscountableQuantity
        {
            get { return maxDiscountableQuantity; }
            set { maxDiscountableQuantity = value; }
        }

        public virtual int? DiscountHighPriceProductFirst
        {
            get { return discountHighPriceProductFirst; }
            set { discountHighPriceProductFirst = value; }
        }
    }

}
