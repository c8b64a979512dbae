/*
 * Declares invoke, which takes a pretreator context and a promotion DSL rule and returns a bool.
 */
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.discount.rule.promotion;

namespace cn.dalrerio.peltalin.checkout.discount.rule
{

	public interface DiscountPretreator
	{
		 bool invoke(DiscountPretreatorContext context,PromotionDSLRule promotionCalculator);
	}
}
