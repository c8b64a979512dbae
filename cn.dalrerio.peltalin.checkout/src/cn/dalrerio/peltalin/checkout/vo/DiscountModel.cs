/*
 * Describes one discount as a type plus the promotion rule configuration behind it. It also
 * carries a key used when splitting discount amounts and a match type that decides how two models
 * compare. isMatch always requires equal types and, when either side has match type 0 or 2, equal
 * promotion rule uids. getModelKey falls back to a uid from the configuration when no key has been
 * set.
 */
using System;
using cn.dalrerio.peltalin.checkout.domain;
namespace cn.dalrerio.peltalin.checkout.vo
{
    [Serializable]
    public class DiscountModel
    {
        /// <summary>
        /// MatchType 2: the rule uids must be equal too.
        /// </summary>
        public const int MODEL_IS_MATCH = 2;

        /**
         * 对象key<br/>
         * 对象key目前应用在优惠分摊金额的业务处理时， 使用的标识符。
         */
        private String modelKey;

        /**
         * DISCOUNT_MODEL的类型
         */
        private DiscountModelType discountModelType;
        /**
         * 匹配类型1<br/>
         * 0：discountModel相互匹配的情况是，两者的discountModelType必须相同，且discountModel对应的印象的规则id也必须相同<br/>
         * 1：discountModel 只需要discountModelType相同，量仅相互匹配（整单折扣，整单优惠券规则需要）
         * 2：discountModel只需要规则id相同
         */
        private int matchType = 1;

        /**
         * 多市级的split相关组成关系
         */
        private PromotionRuleConfiguration promotionRuleConfiguration = new PromotionRuleConfiguration();

        /// <summary>
        /// Keeps the default configuration created by the field initializer and the default match
        /// type 1.
        /// </summary>
        public DiscountModel(DiscountModelType discountModelType)
        {
            this.discountModelType = discountModelType;
        }

        public DiscountModel(DiscountModelType discountModelType, PromotionRuleConfiguration promotionRuleConfiguration)
        {
            this.discountModelType = discountModelType;
            this.promotionRuleConfiguration = promotionRuleConfiguration;
        }

        public virtual DiscountModelType DiscountModelType
        {
            get
            {
                return discountModelType;
            }
            set
            {
                this.discountModelType = value;
            }
        }

        public virtual PromotionRuleConfiguration PromotionRuleConfiguration
        {
            get
            {
                return promotionRuleConfiguration;
            }
            set
            {
                this.promotionRuleConfiguration = value;
            }
        }

        /// <summary>
        /// Returns the raw field, which stays null until set; getModelKey is the method that
        /// supplies a fallback.
        /// </summary>
        public virtual String ModelKey
        {
            get
            {
                return modelKey;
            }
            set
            {
                this.modelKey = value;
            }
        }
        public virtual int MatchType
        {
            get
            {
                return matchType;
            }
            set
            {
                this.matchType = value;
            }
        }
        /// <summary>
        /// The fallback is computed on each call and never written back to modelKey. If the
        /// configuration has its customer pass product open, that product's uid is used; otherwise
        /// the promotion rule's uid is used.
        /// </summary>
        public virtual String getModelKey()
        {
            if (modelKey == null)
            {

                if (promotionRuleConfiguration.isOpenCustomerPassProduct())
                {

                    return promotionRuleConfiguration.CustomerPassProduct.Uid.ToString();
                }
                else
                {
                    return promotionRuleConfiguration.PromotionRule.Uid.ToString();
                }
            }
            else
            {
                return modelKey;
            }
        }

        public virtual bool isMatch(DiscountModel model)
        {
            if (model == null)
            {
                return false;
            }

            // Unequal types return false whatever the match type, so even match type 2 needs equal
            // types here.
            if (this.discountModelType != model.discountModelType)
            {
                return false;
            }

            // If either side is type 0 or 2, the rule uids must also be equal. The default
            // configuration may have no rule, so this can throw.
            if (this.matchType == 0 || model.matchType == 0 || this.matchType == MODEL_IS_MATCH || model.matchType == MODEL_IS_MATCH)
            {
                if (this.PromotionRuleConfiguration.PromotionRule.Uid != model.PromotionRuleConfiguration.PromotionRule.Uid)
                {
                    return false;
                }
            }
            // Example: same type, this side match type 1, the other side 2, different rule uids →
            // false. Both sides 1 with different rule uids → true.
            return true;
        }
    }

}
