namespace cn.dalrerio.peltalin.checkout.vo
{
	/// <summary>
	/// 促销规则的使用方式（PromotionRule.UseType）
	/// </summary>
	public enum PromotionUseType
	{
		PROMOTION_USE = 0, // 促销
		COMMON_COUPON_USE = 1 // 优惠券
	}
}
