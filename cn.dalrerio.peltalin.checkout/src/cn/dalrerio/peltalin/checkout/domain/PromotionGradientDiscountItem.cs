/*
 * One tier of a tiered discount: a required value, plus a nullable discount, deduct amount and
 * special amount. No code here chooses which of the three applies.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PromotionGradientDiscountItem
    {
        private decimal requireValue;

        private decimal? discount;

        private decimal? deductAmount;

        private decimal? specialAmount;

        public virtual decimal RequireValue { get { return requireValue; } set { requireValue = value; } }

        public virtual decimal? Discount { get { return this.discount; } set { this.discount = value; } }

        public virtual decimal? DeductAmount { get { return deductAmount; } set { deductAmount=value; } }

        public virtual decimal? SpecialAmount { get { return specialAmount; } set { specialAmount = value; } }
    }
}
