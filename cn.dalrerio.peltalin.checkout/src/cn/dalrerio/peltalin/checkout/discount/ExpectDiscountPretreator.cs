/*
 * Runs a promotion and then checks it against an expected outcome held in expectContext, undoing
 * it when the outcome does not match. invoke first lets PretreatCalculator trigger the promotion;
 * if a check applies, DiscountExpectation builds the resulting expectation. A match of every
 * expected rule item and every expected shopping card amount keeps the promotion and crosses the
 * satisfied rule items off expectContext. On a mismatch rollbackDiscount strips the promotion from
 * the triggered items, and remainTriggerDiscount retries it on split items limited to per-batch
 * quantities from expectContext's discount items. expectContext is state changed across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PosCheckout.cn.dalrerio.peltalin.checkout.discount.rule;


namespace cn.dalrerio.peltalin.checkout.discount
{
	using DiscountPretreator = cn.dalrerio.peltalin.checkout.discount.rule.DiscountPretreator;
	using PromotionDSLRule = cn.dalrerio.peltalin.checkout.discount.rule.promotion.PromotionDSLRule;
    using cn.dalrerio.peltalin.checkout.discount.handler;
    using cn.dalrerio.peltalin.checkout.domain;
    using cn.dalrerio.peltalin.checkout.util;
    using cn.dalrerio.peltalin.checkout.vo;

	public class ExpectDiscountPretreator : DiscountPretreator
	{

		private ExpectDiscountContext expectContext;

		private DiscountModel customerDiscountModel = new DiscountModel(DiscountModelType.CUSTOMER_DISCOUNT);

        public ExpectDiscountPretreator(ExpectDiscountContext expectContext)
		{
			this.expectContext = expectContext;
		}

		public bool invoke(DiscountPretreatorContext context, PromotionDSLRule promotionCalculator)
		{
			DiscountContext discountContext = context.DiscountContext;
			DiscountResult discountResult = context.DiscountResult;
            bool triggered = discountResult.PretreatCalculator.invoke(context, promotionCalculator);
			// Nothing was applied, so there is nothing to verify or roll back.
			if (!triggered)
			{
				return triggered;
			}

			if (!isCheckExpectedDiscount(context))
			{
				return triggered;
			}

			ExpectDiscountContext resultExpectContext = DiscountExpectation.Instance.getExpectContext(discountContext, discountResult, discountContext.HandlerContext.AdjustableHandlers, expectContext.ExpectedRuleItems);
			if (enableUseDiscount(resultExpectContext))
			{
                removeUseExpectedRuleItems(discountContext, discountResult);
				return true;
			}

			rollbackDiscount(context);

			return remainTriggerDiscount(context, promotionCalculator);
		}

		private bool isCheckExpectedDiscount(DiscountPretreatorContext context)
		{
            // Without expected shopping card amounts, only expected rule items call for a check;
            // with them, an open shopping card discount forces the check even when no rule items
            // are expected.
            if (expectContext.ShoppingCardUseMoney.Count <= 0)
                return expectContext.ExpectedRuleItems.Count > 0;

			DiscountContext discountContext = context.DiscountContext;
			DiscountResult discountResult = context.DiscountResult;
            List<DiscountHandler> shoppingCardHandlers = discountContext.HandlerContext.getDiscountHandlers(DiscountModelType.SHOPPING_CARD);
            if (shoppingCardHandlers.Count > 0)
            {
                ShoppingCardDiscountRule shoppingCardDiscountRule = shoppingCardHandlers[0].DiscountRule as ShoppingCardDiscountRule;
                if (shoppingCardDiscountRule.isOpenShoppingCardDiscount(discountContext, discountResult))
                    return true;
			}

            return expectContext.ExpectedRuleItems.Count > 0;
		}

		private bool remainTriggerDiscount(DiscountPretreatorContext context, PromotionDSLRule promotionCalculator)
		{
            // The retry gives false when no batch has quantity to retry or no context item falls
            // within those batches.
            IDictionary<long?, decimal?> batchUids = getRetryTriggerBatchUids(context);
			if (batchUids.Count <= 0)
			{
				return false;
			}

			IList<BasketItem> newBasketItems = getRetryTriggerBasketItems(context, batchUids);
			if (newBasketItems.Count <= 0)
			{
				return false;
			}

			return reTriggerDiscount(context, promotionCalculator, newBasketItems);
		}

		private IList<BasketItem> getRetryTriggerBasketItems(DiscountPretreatorContext context,  IDictionary<long?, decimal?> batchUids)
		{
            DiscountResult discountResult = context.DiscountResult;
			IList<BasketItem> newBasketItems = new List<BasketItem>();
			foreach (BasketItem basketItem in context.BasketItems)
			{
				decimal? checkQuantity = null;

				// Only items whose BatchUid is in the map are retried, and only while that batch
				// still has quantity left.
				if (!batchUids.TryGetValue(basketItem.BatchUid, out checkQuantity))
				{
					continue;
				}

				if (checkQuantity.Value <= 0.0m)
				{
					continue;
				}
                
				BasketItem newBasketItem = BasketItemUtil.splitBasketItem(discountResult, basketItem, checkQuantity);
                newBasketItems.Add(newBasketItem);

				// The batch's remaining quantity drops by what the split item took, so later items
				// of the same batch get only the rest; for example 3 left and a split item of 2
				// leaves 1.
				checkQuantity -= newBasketItem.Quantity;
				batchUids[basketItem.BatchUid] = checkQuantity;
			}

			return newBasketItems;
		}

		private IDictionary<long?, decimal?> getRetryTriggerBatchUids(DiscountPretreatorContext context)
		{
			DiscountCompositeGroup discountCompositeGroup = context.DiscountCompositeGroup;
            DiscountModel tgDiscountModel = discountCompositeGroup.DiscountModel;
            int srcMatchType = tgDiscountModel.MatchType;
            // Switched to MODEL_IS_MATCH for the hasDiscountModel tests below and set back to the
            // saved value after the loop.
            tgDiscountModel.MatchType = DiscountModel.MODEL_IS_MATCH;

			IDictionary<long?, decimal?> batchUids = new Dictionary<long?, decimal?>();
			foreach (BasketItem basketItem in this.expectContext.DiscountBasketItems)
			{
				// Quantities are summed per BatchUid from items with no discount model and from
				// items carrying the target model; items with only other discounts are left out.
				// For example, batch 5 with an undiscounted 1 and a target-discounted 2 maps 5 to
				// 3.
				if (basketItem.hasAnyDiscountModel())
				{
					if (basketItem.hasDiscountModel(tgDiscountModel))
					{
                        decimal? batchQuantity;
                        if (batchUids.TryGetValue(basketItem.BatchUid, out batchQuantity)){}
                        else
                        {
                            batchQuantity = 0m;
                        }
                        batchUids[basketItem.BatchUid] = batchQuantity + basketItem.Quantity;
                    }
				}
				else
				{
                    decimal? batchQuantity;
                    if (!batchUids.TryGetValue(basketItem.BatchUid, out batchQuantity))
					{
                        batchQuantity = 0m;
					}
					batchUids[basketItem.BatchUid] = batchQuantity + basketItem.Quantity;
				}

			}
            tgDiscountModel.MatchType = srcMatchType;

			return batchUids;
		}

		private bool reTriggerDiscount(DiscountPretreatorContext context, PromotionDSLRule promotionCalculator, IList<BasketItem> newBasketItems)
		{
			IList<BasketItem> retryScopeBasketItems = context.BasketItems;
			// The context's items are swapped for the split items only during tryDoPromotion;
			// afterwards the triggered items are removed from the original scope and that list is
			// put back.
			context.BasketItems = newBasketItems;

			bool reTrigger = promotionCalculator.tryDoPromotion(context);


			foreach (BasketItem trgBasketItem in context.TrgBasketItems)
			{
				retryScopeBasketItems.Remove(trgBasketItem);
			}

			context.BasketItems = retryScopeBasketItems;
            return reTrigger;
		}

		private void removeUseExpectedRuleItems(DiscountContext discountContext, DiscountResult discountResult)
		{
			ExpectedMatchingRule expectedMatchingRule = new ExpectedMatchingRule();
            expectedMatchingRule.ExpectedRuleItems = expectContext.ExpectedRuleItems;

			ExpectDiscountContext resultContext = DiscountExpectation.Instance.getExpectContext(discountContext, discountResult, expectedMatchingRule);

			IList<ExpectedMatchingRuleItem> resultExpectedRuleItems = resultContext.ExpectedRuleItems;

			// Back-to-front iteration keeps RemoveAt from shifting entries not yet visited;
			// entries found in the expectation recomputed from the outstanding rule items are
			// taken out of expectContext, so later calls no longer expect them.
			for (int i = expectContext.ExpectedRuleItems.Count - 1; i >= 0; i--)
			{
				ExpectedMatchingRuleItem expectedRuleItem = expectContext.ExpectedRuleItems[i];
				if (resultExpectedRuleItems.Contains(expectedRuleItem))
				{
					expectContext.ExpectedRuleItems.RemoveAt(i);
				}
			}

		}

		private void rollbackDiscount(DiscountPretreatorContext context)
		{
			DiscountCompositeGroup discountCompositeGroup = context.DiscountCompositeGroup;
			DiscountModel tgDiscountModel = discountCompositeGroup.DiscountModel;
            PromotionRuleConfiguration promotionRuleConfiguration = tgDiscountModel.PromotionRuleConfiguration;
			PromotionRule promotionRule = promotionRuleConfiguration.PromotionRule;
            bool customerDiscount = promotionRule.EnjoyCustomerDiscount;

            // For each triggered item, back to front, removes this promotion's composites and
            // passes the item to context.moveToOrg; when the promotion enjoys customer discount
            // and the item's last remaining composite is a customer discount, customer discount
            // composites are removed as well.
            for (int i = context.TrgBasketItems.Count - 1; i >= 0; i--)
			{

				BasketItem trgBasketItem = context.TrgBasketItems[i];
                trgBasketItem.removeDiscountComposites(tgDiscountModel);
				context.moveToOrg(trgBasketItem);
                if (customerDiscount)
                {
                    if (trgBasketItem.DiscountComposites.Count > 0)
                    {
                        DiscountComposite lastDiscountComposite = trgBasketItem.DiscountComposites[trgBasketItem.DiscountComposites.Count - 1];
						DiscountModelType lastDiscountModelType = lastDiscountComposite.DiscountCompositeGroup.DiscountModel.DiscountModelType;
						if (lastDiscountModelType == DiscountModelType.CUSTOMER_DISCOUNT)
						{
                            trgBasketItem.removeDiscountComposites(this.customerDiscountModel);
						}
                    }
				}
			}
        }

		private bool enableUseDiscount(ExpectDiscountContext resultExpectContext)
		{
			if (!verifyExpectedRuleItem(resultExpectContext))
			{
				return false;
			}
           
			if (!verifyShoppingCardUseMoney(resultExpectContext))
			{
				return false;
			}
            return true;
		}

		private bool verifyShoppingCardUseMoney(ExpectDiscountContext resultContext)
		{
			IDictionary<long?, decimal?> expectShoppingCardUseMoneys = this.expectContext.parseShoppingCardUseMoney();
			IDictionary<long?, decimal?> resultShoppingCardUseMoneys = resultContext.parseShoppingCardUseMoney();
			// Every expected card id must be present in the result with an equal amount; extra
			// result cards are ignored and an empty expectation passes. decimal CompareTo ignores
			// scale, so 20.00 and 20.0 match.
			foreach (long? id in expectShoppingCardUseMoneys.Keys)
			{
				decimal? expectUseMoney = expectShoppingCardUseMoneys[id];
				decimal? resultUseMoney = null;
				if (!resultShoppingCardUseMoneys.TryGetValue(id, out resultUseMoney))
				{
					return false;
				}


				if (expectUseMoney.Value.CompareTo(resultUseMoney.Value) != 0)
				{
					return false;
				}
			}

			return true;
		}

        private bool verifyExpectedRuleItem(ExpectDiscountContext resultExpectContext)
		{
		    // Every expected rule item must appear in the result as judged by Contains; an empty
		    // expected list passes.
		    foreach (ExpectedMatchingRuleItem expectedRuleItem in this.expectContext.ExpectedRuleItems)
		    {
                if (!resultExpectContext.ExpectedRuleItems.Contains(expectedRuleItem))
                {
                    return false;
                }
		    }
			return true;
		}

	}

}
