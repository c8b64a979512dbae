/*
 * Runs a chain of pretreators ahead of a promotion rule. Each invoke call asks the context for the
 * next index and hands control to the pretreator at that index. Once the index runs past the end
 * of the list, it calls the rule's tryDoPromotion instead. The cursor lives in the context, not
 * here, so a fresh context starts again at the first pretreator.
 */
namespace cn.dalrerio.peltalin.checkout.discount
{
	using cn.dalrerio.peltalin.checkout.discount.rule;
	using cn.dalrerio.peltalin.checkout.discount.rule.promotion;

	public class DiscountPretreatCalculator
	{
		private DiscountResult discountResult;

		public DiscountPretreatCalculator(DiscountResult discountResult)
		{
			this.discountResult = discountResult;
			// Every calculator starts with a CustomerDiscountPretreator at index 0; later inserts
			// at lower positions push it back.
			discountPretreators.Add(new CustomerDiscountPretreator());
		}

		/// <summary>
		/// 
		/// 商品优惠前置处理
		/// 
		/// </summary>
		private System.Collections.Generic.List<DiscountPretreator> discountPretreators = new System.Collections.Generic.List<DiscountPretreator>();

		public bool invoke(DiscountPretreatorContext context, PromotionDSLRule promotionCalculator)
		{
			int pretreatorIdx = context.nextPretreator();
			if (pretreatorIdx >= discountPretreators.Count)
			{
				// With an empty chain, the first call lands here, because the index 0 is not less
				// than the count 0.
				return promotionCalculator.tryDoPromotion(context);
			}
			else
			{
				DiscountPretreator pretreator = discountPretreators[pretreatorIdx];
				return pretreator.invoke(context, promotionCalculator);
			}
		}

		public void addDiscountPretreator(int priority, DiscountPretreator discountPretreator)
		{
			// List.Insert shifts later entries up and throws if priority is greater than the
			// current count.
			discountPretreators.Insert(priority, discountPretreator);
		}

		public void removeDiscountPretreator(DiscountPretreator discountPretreator)
		{
			discountPretreators.Remove(discountPretreator);
		}
	}
}
