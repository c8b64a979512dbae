/*
 * Describes a combo group rule configuration: a fixed combo price, a name, a third-party SKU code,
 * and lists of combos and option packages, both of which start empty. Its override of
 * couponToTimes reports the coupon usage number. When that number is unset, it reports
 * int.MaxValue.
 */
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PromotionComboGroup : PromotionRuleConfiguration
    {
        private long uid;

        private decimal comboPrice;

        private string comboName;

        private string thirdPartySkuCode;

        /// <summary>
        /// A null value makes couponToTimes return int.MaxValue.
        /// </summary>
        private int? couponUsageNum;

        /// <summary>
        /// Both lists start empty. The setters accept any list, including null.
        /// </summary>
        private IList<PromotionCombo> promotionCombos = new List<PromotionCombo>();

        private IList<PromotionOptionPackage> promotionOptionPackages = new List<PromotionOptionPackage>();

        public virtual long Uid
        {
            get
            {
                return uid;
            }
            set { uid = value; }
        }

        public virtual decimal ComboPrice
        {
            get
            {
                return comboPrice;
            }
            set { comboPrice = value; }
        }

        public virtual string ComboName
        {
            get
            {
                return comboName;
            }
            set { comboName = value; }
        }

        public virtual string ThirdPartySkuCode
        {
            get
            {
                return thirdPartySkuCode;
            }
            set { thirdPartySkuCode = value; }
        }

        public virtual int? CouponUsageNum
        {
            get
            {
                return couponUsageNum;
            }
            set { couponUsageNum = value; }
        }

        public virtual IList<PromotionCombo> PromotionCombos
        {
            get
            {
                return promotionCombos;
            }
            set { promotionCombos = value; }

        }

        public virtual IList<PromotionOptionPackage> PromotionOptionPackages
        {
            get
            {
                return promotionOptionPackages;
            }
            set { promotionOptionPackages = value; }
        }

        /// <summary>
        /// A set number is returned as is, so 3 gives 3 and 0 gives 0; only null maps to
        /// int.MaxValue.
        /// </summary>
        public override int couponToTimes()
        {
            return couponUsageNum ?? int.MaxValue;
        }
    }
}
