/*
 * Settlement rule row joined with its promotion rule's key and name, plus a priority; like
 * SettlementRule, it derives DiscountModelType from the DiscountType string once and caches it.
 */
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.domain
{
	/**
	 * 结算规则的DTO
	 */
	public class SettlementRuleSelect
    {
        private long uid;

        /// <summary>
        /// Stored as given; nothing in this class sorts or compares by it.
        /// </summary>
        private int priority;

        private string discountName;

        private string discountType;

        private string promotionRuleName;

        private long promotionRuleUid;

        /// <summary>
        /// Null until DiscountModelType is first read; after that it holds the converted value for
        /// the object's lifetime.
        /// </summary>
        private DiscountModelType? discountModelType = null;

		/**
		 * Getter for the primary key
		 * @return
		 */
		public virtual long Uid 
		{
			get {
				return uid;
			}
			set {
				this.uid = value;
			}
		}

		/**
		 * 优先级
		 */
		public virtual int Priority
		{
			get {
				return priority;
			}
			set {
				this.priority = value;
			}
		}

		/**
		 * 折扣名称
		 */
		public virtual string DiscountName
		{
			get{
				return discountName;
			}
			set {
				this.discountName = value;
			}
		}

		/**
		 * 折扣类别
		 */
		public virtual string DiscountType
		{
			get {
				return discountType;
			}
			set{
				this.discountType = value;
			}
		}

		public virtual string PromotionRuleName
		{
			get {
				return promotionRuleName;
			}
			set {
				this.promotionRuleName = value;
			}
		}

		public virtual long PromotionRuleUid
		{
			get {
				return promotionRuleUid;
			}
			set {
				this.promotionRuleUid = value;
			}
		}

        /// <summary>
        /// Has no setter; set DiscountType first, because a later change to it leaves this cached
        /// value unchanged.
        /// </summary>
        public virtual DiscountModelType DiscountModelType
        {
            get
            {
                if (discountModelType != null)
                {
                    return discountModelType.Value;
                }
                discountModelType = DiscountModelTypeUtil.getDiscountModelType(discountType);
                return discountModelType.Value;
            }
        }
	}
}
