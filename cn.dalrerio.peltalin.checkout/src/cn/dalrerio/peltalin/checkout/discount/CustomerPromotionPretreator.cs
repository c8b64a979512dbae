/*
 * Decides between a promotion and the customer discount when the customer-discount handler's rule
 * reports the discount open and the promotion does not combine with it. The rest of the pretreat
 * chain runs first. If the promotion triggered, the customer discount is tried on deep copies of
 * the eligible triggered items, and the two totals are compared. Only when the customer discount
 * is strictly larger are the promotion's composites removed and the real items moved back with
 * moveToOrg. The handler is cached in a field, and the shared model's MatchType is switched
 * temporarily while matching.
 */
using System;
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.discount
{
    using CustomerDiscountRule = cn.dalrerio.peltalin.checkout.discount.rule.CustomerDiscountRule;
    using cn.dalrerio.peltalin.checkout.discount.handler;
    using cn.dalrerio.peltalin.checkout.discount.rule;
    using cn.dalrerio.peltalin.checkout.domain;
    using cn.dalrerio.peltalin.checkout.util;
    using cn.dalrerio.peltalin.checkout.vo;
    using PromotionDSLRule = cn.dalrerio.peltalin.checkout.discount.rule.promotion.PromotionDSLRule;

    /// <summary>
    /// When the customer discount is open and the promotion does not combine with it, keeps
    /// whichever of the promotion and the customer discount saves more.
    /// </summary>
    public class CustomerPromotionPretreator : DiscountPretreator
    {

        /// <summary>
        /// Used as the match key when summing the customer-discount money that the trial leaves on
        /// the copied items.
        /// </summary>
        private DiscountModel customerDiscountModel = new DiscountModel(DiscountModelType.CUSTOMER_DISCOUNT);

        private DiscountHandler handler;

		/// <summary>
		/// Returns the first CUSTOMER_DISCOUNT handler and caches it, so a later call with another
		/// context still gets the first handler.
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
            // A closed customer discount means there is nothing to weigh, so the promotion simply
            // goes through the chain.
            if (!customerDiscountRule.isOpenCustomerDiscount(discountContext, discountResult))
            {
                return discountResult.PretreatCalculator.invoke(context, promotionCalculator);
            }

            PromotionRuleConfiguration promotionRuleConfiguration = context.PromotionRule;
            PromotionRule promotionRule = promotionRuleConfiguration.PromotionRule;
            bool customerDiscount = promotionRule.EnjoyCustomerDiscount;

            // EnjoyCustomerDiscount true means the two may stack, so no comparison is needed; only
            // the exclusive case goes to doNotEnjoyCustomer.
            return customerDiscount ? discountResult.PretreatCalculator.invoke(context, promotionCalculator) : doNotEnjoyCustomer(context, promotionCalculator);
        }

        private bool doNotEnjoyCustomer(DiscountPretreatorContext context, PromotionDSLRule promotionCalculator)
        {
            DiscountResult discountResult = context.DiscountResult;
            // The comparison is meaningful only for a promotion that actually applied, so an
            // untriggered result is returned unchanged.
            bool triggered = discountResult.PretreatCalculator.invoke(context, promotionCalculator);
            if (!triggered)
            {
                return triggered;
            }

            // Items whose promotion is a coupon-card one are excluded here and so never compete
            // with the customer discount.
            IList<BasketItem> trgBasketItems = getTrgBasketItems(context);

            if (trgBasketItems.Count <= 0)
            {
                return triggered;
            }

            // The returned list holds the trial copies carrying the computed customer discount;
            // the real triggered items are untouched at this point.
            IList<BasketItem> customerBasketItems = doCustomerDiscount(context, trgBasketItems);

            if (customerBasketItems.Count <= 0)
            {
                return triggered;
            }

            // Returning false after compareOptimal means the promotion was undone because the
            // customer discount was larger.
            if (compareOptimal(context, trgBasketItems, customerBasketItems))
            {
				return false;
            }

            return triggered;
        }

        /// <summary>
        /// Collects triggered items, skipping those whose latest matching composite belongs to a
        /// coupon-card promotion.
        /// </summary>
        private IList<BasketItem> getTrgBasketItems(DiscountPretreatorContext context)
        {
            DiscountCompositeGroup discountCompositeGroup = context.DiscountCompositeGroup;
            DiscountModel tgDiscountModel = discountCompositeGroup.DiscountModel;

            IList<BasketItem> basketItems = context.TrgBasketItems;

            // MatchType is switched so isMatch compares by model, and it is restored before
            // returning because the same model object belongs to the group.
            int srcMatchType = tgDiscountModel.MatchType;
            tgDiscountModel.MatchType = DiscountModel.MODEL_IS_MATCH;

            IList<BasketItem> trgBasketItems = new List<BasketItem>();

            foreach (BasketItem basketItem in basketItems)
            {

                // Stays null when no composite matches, and such items are kept as triggered
                // items.
                PromotionRuleConfiguration promotionRuleConfiguration = null;
				//倒序循环折扣
                for (int composeIndex = basketItem.DiscountComposites.Count - 1; composeIndex >= 0; composeIndex--)
                {
                    DiscountComposite composite = basketItem.DiscountComposites[composeIndex];
                    DiscountModel compositeModel = composite.DiscountCompositeGroup.DiscountModel;
                    if (compositeModel.isMatch(tgDiscountModel))
                    {
                        promotionRuleConfiguration = compositeModel.PromotionRuleConfiguration;
						break;
                    }
                }

                if (promotionRuleConfiguration != null && promotionRuleConfiguration.isOpenCouponCard())
                {
                    continue;
                }

                trgBasketItems.Add(basketItem);

            }

            tgDiscountModel.MatchType = srcMatchType;

            return trgBasketItems;
        }

        private bool compareOptimal(DiscountPretreatorContext context, IList<BasketItem> newTrgBasketItems, IList<BasketItem> customerBasketItems)
        {
            DiscountCompositeGroup discountCompositeGroup = context.DiscountCompositeGroup;
            DiscountModel tgDiscountModel = discountCompositeGroup.DiscountModel;
            // Summed over the trial copies, so it reflects the customer discount as if the
            // promotion had not applied.
            decimal customerDiscountComposite = getDiscountComposite(customerBasketItems, customerDiscountModel);

            // A zero customer discount can happen when a stacking setting yields no saving; the
            // promotion is then kept.
            if (customerDiscountComposite.CompareTo(0.0m) == 0)
            {
                //[增加叠加设置，叠加可能本来就优惠0 则不会有customerDiscountComposite]
                return false;
            }

            // Summed over the real items, which still carry the promotion. Example: promotion 10
            // and customer 12 gives 12 > 10, so the promotion is removed and true is returned; 10
            // against 10 keeps it.
            decimal discountComposite = getDiscountComposite(newTrgBasketItems, tgDiscountModel);
            // Ties keep the promotion; only a strictly larger customer discount removes it.
            if (!(customerDiscountComposite.CompareTo(discountComposite) > 0))
            {
                return false;
            }

            // The trial copies are discarded and not written back. After this loop the items carry
            // neither this promotion nor the trial customer discount from this step.
            foreach (BasketItem basketItem in newTrgBasketItems)
            {
                basketItem.removeDiscountComposites(tgDiscountModel);
                context.moveToOrg(basketItem);
            }
            return true;
        }

		private IList<BasketItem> doCustomerDiscount(DiscountPretreatorContext context, IList<BasketItem> newTrgBasketItems)
        {
            DiscountCompositeGroup discountCompositeGroup = context.DiscountCompositeGroup;
            DiscountModel tgDiscountModel = discountCompositeGroup.DiscountModel;
            DiscountResult discountResult = context.DiscountResult;
            DiscountContext discountContext = context.DiscountContext;
            // The handler calculates on discountResult.DiscountBasketItems, so the list is swapped
            // to the copies for the trial and put back afterwards.
            IList<BasketItem> oldBasketItems = discountResult.DiscountBasketItems;

            // Works on deep copies without this promotion, so the trial customer discount never
            // touches the real items.
            IList<BasketItem> customerBasketItems = BasketItemUtil.deepcopy(newTrgBasketItems);  
            foreach (BasketItem trgBasketItem in customerBasketItems)
            {
                // Stripping this promotion from the copies lets the customer discount be
                // calculated on the items as they were before the promotion.
                trgBasketItem.removeDiscountComposites(tgDiscountModel);
            }
            
            discountResult.DiscountBasketItems = customerBasketItems;
            DiscountHandler discountHandler = getDiscountHandler(discountContext);

            discountHandler.calculate(discountResult, true);

            // Restoring the original list keeps the trial result out of the real DiscountResult;
            // only the returned copies hold it.
            discountResult.DiscountBasketItems = oldBasketItems;

			return customerBasketItems;
        }

        /// <summary>
        /// Sums DiscountMoney of every composite matching the model across all items; empty input
        /// gives 0.
        /// </summary>
        private decimal getDiscountComposite(IList<BasketItem> basketItems, DiscountModel tgDiscountModel)
        {

            // Same save, switch and restore of MatchType as in getTrgBasketItems, here for the
            // model being summed.
            int srcMatchType = tgDiscountModel.MatchType;
            tgDiscountModel.MatchType = DiscountModel.MODEL_IS_MATCH;
            decimal discountComposite =0;
            foreach (BasketItem basketItem in basketItems)
            {
                IList<DiscountComposite> discountComposites = basketItem.DiscountComposites;
                foreach (DiscountComposite discountComposite1 in discountComposites)
                {
                    DiscountModel discountModel = discountComposite1.DiscountCompositeGroup.DiscountModel;
                    if (!discountModel.isMatch(tgDiscountModel))
                    {
                        continue;
                    }
                    // Reads DiscountMoney.Value, so each matching composite must have a discount
                    // amount set.
                    discountComposite += discountComposite1.DiscountMoney.Value;
                }
            }

            tgDiscountModel.MatchType = srcMatchType;

            return discountComposite;
        }

    }

}
