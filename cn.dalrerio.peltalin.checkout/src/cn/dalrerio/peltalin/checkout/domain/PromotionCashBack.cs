/*
 * Configures a cash-back promotion on top of PromotionRuleConfiguration: a required amount, the
 * amount given back, an optional product selection rule uid and an optional stackable quantity. It
 * adds no logic; the amounts are applied by callers.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PromotionCashBack : PromotionRuleConfiguration
    {
        private long uid;

        /// <summary>
        /// Non-nullable, so an unset threshold reads as 0.
        /// </summary>
        private decimal requireAmount;

        private decimal backAmount;

        private long? promotionProductSelectionRuleUid;

        private int? stackableQuantity;

        public virtual long Uid { get { return uid; } set { uid = value; } }

        public virtual decimal RequireAmount { get { return requireAmount; } set { requireAmount = value; } }

        public virtual decimal BackAmount { get { return backAmount; } set { backAmount = value; } }

        public virtual long? PromotionProductSelectionRuleUid { get { return promotionProductSelectionRuleUid; } set { promotionProductSelectionRuleUid = value; } }

        public virtual int? StackableQuantity { get { return stackableQuantity; } set { stackableQuantity = value; } }
    }
}
