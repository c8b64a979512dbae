/*
 * Explains why a promotion rule configuration did not apply: it pairs the configuration with a
 * PromotionReasonType and a description. The description comes either from PromotionReasonTypeUtil
 * or from the caller.
 */
using System;
using cn.dalrerio.peltalin.checkout.domain;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class PromotionReason
    {

        private PromotionRuleConfiguration configuration;

        private PromotionReasonType type;

        /**
         * 描述
         */
        private String reason;

        /// <summary>
        /// Fills in the description from PromotionReasonTypeUtil.getTypeReason. For a type that the
        /// lookup has no case for, Reason ends up null.
        /// </summary>
        public PromotionReason(PromotionRuleConfiguration configuration, PromotionReasonType type)
        {
            this.configuration = configuration;
            this.type = type;
            //默认的reason
            this.reason = PromotionReasonTypeUtil.getTypeReason(type);
        }

        /// <summary>
        /// Uses the caller's text as it is, null included, without consulting
        /// PromotionReasonTypeUtil.
        /// </summary>
        public PromotionReason(PromotionRuleConfiguration configuration, PromotionReasonType type, String reason)
        {
            this.configuration = configuration;
            this.type = type;
            this.reason = reason;
        }

        public PromotionRuleConfiguration Configuration
        {
            get
            {
                return configuration;
            }

            set
            {
                configuration = value;
            }
        }

        public PromotionReasonType Type
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }

        public string Reason
        {
            get
            {
                return reason;
            }

            set
            {
                reason = value;
            }
        }
    }
}
