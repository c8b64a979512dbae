/*
 * A basket item that also carries a promotion rule uid, which defaults to 0.
 */
namespace cn.dalrerio.peltalin.checkout.vo
{
	public class RedemptionBasketItem : BasketItem
	{
		private long promotionRuleUid;

		public virtual long PromotionRuleUid
		{
			get { return this.promotionRuleUid; }
			set { this.promotionRuleUid = value; }

		}
	}
}
