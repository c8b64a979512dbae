namespace cn.dalrerio.peltalin.checkout.vo
{
	/// <summary>
	/// 对BasketItem的优惠折扣的合并方式
	/// </summary>
	public enum BasketItemDiscountMergeType
	{
		/// <summary>
		/// Default for DiscountContext.MergeOrSplitType.
		/// </summary>
		MERGE, // 合并
		SPLIT  // 拆分
	}
}
