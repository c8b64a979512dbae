using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.domain
{
    /// <summary>
    /// Configures a redemption promotion on top of PromotionRuleConfiguration: a list of option
    /// packages, an optional required total amount and redemption price, an optional product
    /// selection rule uid, an optional limit on times, and a nullable whole-multiple flag. Its only
    /// logic overrides couponToTimes.
    /// </summary>
    public class PromotionProductRedemptionGroup : PromotionRuleConfiguration
    {
        /// <summary>
        /// Starts as an empty list so packages can be added directly; the setter may swap in
        /// another list or null.
        /// </summary>
        private IList<PromotionOptionPackage> promotionOptionPackages = new List<PromotionOptionPackage>();

        private decimal? requireTotalAmount;

        private decimal? redemptionPrice;

        private long uid;

        private long? promotionProductSelectionRuleUid;

        private int? limitTimes;

        private bool? isWholeMulti;

        public virtual decimal? RequireTotalAmount { get { return requireTotalAmount; } set { requireTotalAmount=value; } }

        public virtual decimal? RedemptionPrice { get { return redemptionPrice; } set { redemptionPrice = value; } }

        public virtual IList<PromotionOptionPackage> PromotionOptionPackages { get { return promotionOptionPackages; } set { promotionOptionPackages = value; } }

        public virtual long Uid { get { return uid; } set { uid = value; } }

        public virtual long? PromotionProductSelectionRuleUid { get { return promotionProductSelectionRuleUid; } set { promotionProductSelectionRuleUid = value; } }

        public virtual int? LimitTimes { get { return limitTimes; } set { limitTimes = value; } }

        public virtual bool? IsWholeMulti { get { return isWholeMulti; } set { isWholeMulti = value; } }

        /// <summary>
        /// Returns int.MaxValue whatever LimitTimes or the other fields hold; LimitTimes is not
        /// read here.
        /// </summary>
        public override int couponToTimes()
        {
            return int.MaxValue;
        }
    }
}
