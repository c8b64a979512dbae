/*
 * Decides, before a promotion is evaluated, whether customer discount should count toward it.
 * invoke checks the customer discount rule and the promotion's EnjoyCustomerDiscount flag. When
 * both allow it, doEnjoyCustomer notes which items already carry customer discount, applies it to
 * the context's items through triggerPromotion, runs the result's PretreatCalculator, then strips
 * customer discount from the items that lacked it before. In every other case the call goes
 * straight to PretreatCalculator.
 */
using System;
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.discount
{
    using DiscountPretreator = cn.dalrerio.peltalin.checkout.discount.rule.DiscountPretreator;
    using cn.dalrerio.peltalin.checkout.discount.handler;
    using cn.dalrerio.peltalin.checkout.domain;
    using cn.dalrerio.peltalin.checkout.vo;
    using CustomerDiscountRule = cn.dalrerio.peltalin.checkout.discount.rule.CustomerDiscountRule;
    using PromotionDSLRule = cn.dalrerio.peltalin.checkout.discount.rule.promotion.PromotionDSLRule;

    public class CustomerDiscountPretreator : DiscountPretreator
    {

        /// <summary>
        /// Used as the match key when testing for and removing customer discount composites on
        /// basket items.
        /// </summary>
        private DiscountModel customerDiscountModel = new DiscountModel(DiscountModelType.CUSTOMER_DISCOUNT);

        private DiscountHandler handler;
        
		/// <summary>
		/// Lazily caches the first CUSTOMER_DISCOUNT handler, so the one found on the first call is
		/// reused for later contexts; an empty handler list throws on the [0] index.
		/// </summary>
		public DiscountHandler getDiscountHandler(DiscountContext discountContext)
		{
			if (this.handler != null)
			{
			    return this.handler;
			}
            this.handler = discountContext.HandlerContext.getDiscountHandlers(DiscountModelType.CUSTOMER_DISCOUNT)[0];
            return this.handler;
        }

        public bool invoke(DiscountPretreatorContext context, PromotionDSLRule promotionCalculator)
        {
            DiscountContext discountContext = context.DiscountContext;
            DiscountResult discountResult = context.DiscountResult;
            CustomerDiscountRule customerDiscountRule = getDiscountHandler(discountContext).DiscountRule as CustomerDiscountRule;
            if (!customerDiscountRule.isOpenCustomerDiscount(discountContext, discountResult))
            {
                return discountResult.PretreatCalculator.invoke(context, promotionCalculator);
            }
			
            PromotionRuleConfiguration promotionRuleConfiguration = context.PromotionRule;
            PromotionRule promotionRule = promotionRuleConfiguration.PromotionRule;
            bool customerDiscount = promotionRule.EnjoyCustomerDiscount;

            return customerDiscount ? doEnjoyCustomer(context, promotionCalculator) : discountResult.PretreatCalculator.invoke(context, promotionCalculator);
        }

        private bool doEnjoyCustomer(DiscountPretreatorContext context, PromotionDSLRule promotionCalculator)
        {
            DiscountResult discountResult = context.DiscountResult;
            IList<BasketItem> oldSetDiscountBasketItems = context.BasketItems;

            // The snapshot must be taken before triggerPromotion, otherwise every item would
            // already look as if it had customer discount and none would be cleaned up.
            IList<BasketItem> hasCustomerBasketItems = getHasCustomerBasketItems(oldSetDiscountBasketItems);

            triggerPromotion(context);

            bool triggered = discountResult.PretreatCalculator.invoke(context, promotionCalculator);

            // Customer discount applied here only serves the promotion's evaluation; items that
            // did not have it before lose it again, whatever the calculator returned.
            this.removeCustomerDiscount(oldSetDiscountBasketItems, hasCustomerBasketItems);

            return triggered;
        }

		/// <summary>
		/// Points DiscountBasketItems at the context's items so the handler calculates only on
		/// them, then restores the full list with those items merged in without duplicates; for
		/// example full [A, B] and context [B, C] leave [A, B, C]. The original full list object is
		/// added to, not replaced.
		/// </summary>
		public virtual void triggerPromotion(DiscountPretreatorContext context)
		{
            DiscountContext discountContext = context.DiscountContext;
			DiscountResult discountResult = context.DiscountResult;
			IList<BasketItem> oldSetDiscountBasketItems = context.BasketItems;
			IList<BasketItem> oldAllDiscountBasketItems = discountResult.DiscountBasketItems;
			discountResult.DiscountBasketItems = oldSetDiscountBasketItems;

			this.getDiscountHandler(discountContext).calculate(discountResult, true);

			foreach (BasketItem basketItem in oldSetDiscountBasketItems)
			{
				if (!oldAllDiscountBasketItems.Contains(basketItem))
				{
					oldAllDiscountBasketItems.Add(basketItem);
				}
			}

			discountResult.DiscountBasketItems = oldAllDiscountBasketItems;
		}

        private void removeCustomerDiscount(IList<BasketItem> basketItems, IList<BasketItem> hasCustomerBasketItems)
		{
		    foreach (BasketItem basketItem in basketItems)
		    {
                // Items that already carried customer discount before this promotion keep it.
                if (hasCustomerBasketItems.Contains(basketItem))
                {
                    continue;
                }
                basketItem.removeDiscountComposites(customerDiscountModel);
		    }

		}

		private IList<BasketItem> getHasCustomerBasketItems(IList<BasketItem> basketItems)
		{
			IList<BasketItem> hasCustomerBasketItems = new List<BasketItem>();
			foreach (BasketItem basketItem in basketItems)
			{
				if (basketItem.hasDiscountModel(customerDiscountModel))
				{
					hasCustomerBasketItems.Add(basketItem);
				}
			}

			return hasCustomerBasketItems;
		}

    }

}
