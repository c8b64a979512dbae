/*
 * Shopping card rule record with an optional enable flag, a duration in days and a pay limit, plus
 * a linked PromotionRule; Clone gives a shallow copy.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
	/**
	 * Hibernate mapping for shopping_card_rule
	 */
	public class ShoppingCardRule {

        private long uid;

        /// <summary>
        /// Null by default, which keeps it distinct from 0.
        /// </summary>
        private int? enable = null;

        private string name;

        private int? durationInDays;

        private decimal? payLimit;

        public virtual long Uid
        {
            get { return uid; }
            set { uid = value; }
        }

        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        public virtual int? Enable
        {
            get { return enable; }
            set { enable = value; }
        }

        public virtual int? DurationInDays
        {
            get { return durationInDays; }
            set { durationInDays = value; }
        }

        public virtual decimal? PayLimit
        {
            get { return payLimit; }
            set { payLimit = value; }
        }

        /// <summary>
        /// Starts as a fresh instance rather than null.
        /// </summary>
        private PromotionRule promotionRule = new PromotionRule();

        public virtual PromotionRule PromotionRule
        {
            get { return promotionRule; }
            set { promotionRule = value; }
        }

        /// <summary>
        /// MemberwiseClone copies the PromotionRule reference, so a clone and its source share one
        /// PromotionRule object; PromotionRuleConfiguration.Clone depends on this method.
        /// </summary>
        public ShoppingCardRule Clone()
        {
            return (ShoppingCardRule)MemberwiseClone();
        }
    }
}
