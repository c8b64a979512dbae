/*
 * Applies tiered discounts to basket items. It loads configurations, sorts each configuration's
 * tiers so that larger requirements come first, and drops configurations for which no basket item
 * is eligible. tryDoPromotion then checks the eligible items against each tier's threshold,
 * measured in money (criteria 1) or quantity (criteria 0). When DoPromotion is set, it moves the
 * items to the target list and gives each a DiscountComposite using one of three methods. The tier
 * loop takes the first tier that is met, so it picks the highest tier only after sortPromotions
 * has ordered the tiers.
 */
namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion.impl
{
	using cn.dalrerio.peltalin.checkout.data;
	using cn.dalrerio.peltalin.checkout.domain;
	using DiscountModelType = cn.dalrerio.peltalin.checkout.vo.DiscountModelType;
	using System.Linq;

	/// <summary>
	/// 梯度折扣规则
	/// </summary>
	public class PromotionGradientDiscountRule : PromotionDSLRule
	{
		public PromotionGradientDiscountRule() : base()
		{
			// Registration happens in the constructor, so every instance that is created is passed
			// to addRule.
			DiscountRegistrator.Instance.addRule(this);
		}

		public override DiscountModelType getDiscountModelType()
		{
			return DiscountModelType.PROMOTION_GRADIENT_DISCOUNT;
		}

		/// <summary>
		/// ToList builds a new list, so later sorting or removal of promotions in that list does
		/// not change the provider's list. The tier lists inside each promotion are still the
		/// provider's objects.
		/// </summary>
		public override System.Collections.Generic.List<PromotionRuleConfiguration> loadPromotions(int? userId, System.DateTime? date, long? promotionCouponUid)
		{
			System.Collections.Generic.IList<PromotionGradientDiscount> items = DataProviderManager.DataProvider.getPromotionGradientDiscounts(userId, date, promotionCouponUid);
			return items.Cast<PromotionRuleConfiguration>().ToList();
		}

		public override cn.dalrerio.peltalin.checkout.vo.DiscountCompositeGroup initDiscountCompositeGroup(cn.dalrerio.peltalin.checkout.vo.DiscountContext context, PromotionRuleConfiguration promotion, bool clonePromotion = false)
		{
			// addProductDiscount passes true, so each application gets its own cloned promotion in
			// its model. filterBasketItems passes false because its group is only used to test
			// eligibility.
			cn.dalrerio.peltalin.checkout.vo.DiscountModel discountModel = new cn.dalrerio.peltalin.checkout.vo.DiscountModel(this.getDiscountModelType(), clonePromotion ? promotion.Clone<cn.dalrerio.peltalin.checkout.domain.PromotionGradientDiscount>() : promotion);

			cn.dalrerio.peltalin.checkout.vo.DiscountCompositeGroup discountCompositeGroup = new cn.dalrerio.peltalin.checkout.vo.DiscountCompositeGroup(discountModel);

			// 会员折扣作为并存组合，
			if (promotion.PromotionRule.EnjoyCustomerDiscount)
			{
				// The group then carries a customer-discount model next to the promotion model.
				// filterBasketItems passes this whole group to the rule filter.
				discountCompositeGroup.addCombinedDiscountModel(new cn.dalrerio.peltalin.checkout.vo.DiscountModel(cn.dalrerio.peltalin.checkout.vo.DiscountModelType.CUSTOMER_DISCOUNT));
			}

			return discountCompositeGroup;
		}

		public override int getStackableTimes(cn.dalrerio.peltalin.checkout.vo.DiscountContext context, DiscountResult result, PromotionRuleConfiguration item, cn.dalrerio.peltalin.checkout.vo.ExpectedMatchingRuleItem expectedItem)
		{
			// Fixed at one, which matches the single addUseCount(1) made per application in
			// addProductDiscount.
			return 1;
		}

		public override bool tryDoPromotion(DiscountPretreatorContext pretreatorContext)
		{
			PromotionGradientDiscount promotionGradientDiscount = pretreatorContext.PromotionRule as PromotionGradientDiscount;
			System.Collections.Generic.IList<cn.dalrerio.peltalin.checkout.vo.BasketItem> availableBasketItems = pretreatorContext.BasketItems;
			cn.dalrerio.peltalin.checkout.vo.DiscountContext context = pretreatorContext.DiscountContext;
			DiscountResult result = pretreatorContext.DiscountResult;
			// Any value other than 1 pools all available items against the threshold. A value of 1
			// groups the items by ProductUid and tests each product alone. For example, with a
			// quantity tier of 3 and a basket holding 2 of product A and 2 of product B, the
			// pooled total of 4 matches, but neither product alone reaches 3.
			if (promotionGradientDiscount.LimitSameProduct != 1)
			{
				bool success = tryDoPromotionSingle(pretreatorContext, availableBasketItems);
				if (!success)
				{
					addPromotionReason(context, result, promotionGradientDiscount);
				}
				return success;
			}
			else
			{
				// Items are grouped by ProductUid, and insertion order is kept within each group's
				// list.
				System.Collections.Generic.IDictionary<long, System.Collections.Generic.List<cn.dalrerio.peltalin.checkout.vo.BasketItem>> productBasketItemsMap = new System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<cn.dalrerio.peltalin.checkout.vo.BasketItem>>();

				foreach (cn.dalrerio.peltalin.checkout.vo.BasketItem item in availableBasketItems)
				{
					long productUid = item.ProductUid;
					System.Collections.Generic.List<cn.dalrerio.peltalin.checkout.vo.BasketItem> productBasketItems;
					if (!productBasketItemsMap.TryGetValue(productUid, out productBasketItems))
					{
						productBasketItems = new System.Collections.Generic.List<cn.dalrerio.peltalin.checkout.vo.BasketItem>();
						productBasketItemsMap[productUid] = productBasketItems;
					}
					productBasketItems.Add(item);
				}

				bool success = false;
				// Success means at least one product group met a tier. In a check-only run
				// (DoPromotion false), the first match settles the answer, so the loop stops.
				// Otherwise it continues so that every qualifying product gets its own
				// application.
				foreach (var productBasketItems in productBasketItemsMap.Values)
				{
					if (this.tryDoPromotionSingle(pretreatorContext, productBasketItems))
					{
						success = true;
						if (!pretreatorContext.DoPromotion)
						{
							break;
						}
					}
				}
				// A single reason is recorded, and only after every product group has failed.
				if (!success)
				{
					this.addPromotionReason(context, result, promotionGradientDiscount);
				}

				return success;
			}
		}

		private void addPromotionReason(cn.dalrerio.peltalin.checkout.vo.DiscountContext context, DiscountResult result, PromotionGradientDiscount promotion)
		{
			// Criteria 1 reports a money shortfall. Every other value, including 0 and unknown
			// codes, reports BasketItem.
			if (promotion.DiscountCriteria == 1)
			{
				context.HandlerContext.addPromotionReason(result, new cn.dalrerio.peltalin.checkout.vo.PromotionReason(promotion, cn.dalrerio.peltalin.checkout.vo.PromotionReasonType.MoneyRequire));
			}
			else
			{
				context.HandlerContext.addPromotionReason(result, new cn.dalrerio.peltalin.checkout.vo.PromotionReason(promotion, cn.dalrerio.peltalin.checkout.vo.PromotionReasonType.BasketItem));
			}
		}

		private bool tryDoPromotionSingle(DiscountPretreatorContext pretreatorContext, System.Collections.Generic.IList<cn.dalrerio.peltalin.checkout.vo.BasketItem> availableBasketItems)
		{
			// Money totals use the Enjoy_Promotion mode, and a null total counts as zero. A
			// criteria value other than 0 or 1, or an empty tier list, returns false. The method
			// returns true on a match even when DoPromotion is false, which lets callers probe
			// without changing the basket.
			PromotionGradientDiscount promotionGradientDiscount = pretreatorContext.PromotionRule as PromotionGradientDiscount;
			// 赠品参照类型
			if (promotionGradientDiscount.DiscountCriteria == 1)
			{
				decimal? totalNum = cn.dalrerio.peltalin.checkout.util.BasketItemUtil.totalMoney(cn.dalrerio.peltalin.checkout.vo.DiscountMode.Enjoy_Promotion, availableBasketItems);
				foreach (PromotionGradientDiscountItem promotionGradientDiscountItem in promotionGradientDiscount.PromotionGradientDiscountItems)
				{
					// With tiers sorted as 300, 200, 100 and a total of 250, tier 300 fails and
					// tier 200 matches and returns. Tier 100 is never tried. Reaching a
					// requirement exactly counts as meeting it.
					if (totalNum.GetValueOrDefault() >= promotionGradientDiscountItem.RequireValue)
					{
						if (pretreatorContext.DoPromotion)
						{
							this.addProductDiscount(pretreatorContext, promotionGradientDiscountItem, availableBasketItems);
						}
						return true;
					}
				}
			}
			else if (promotionGradientDiscount.DiscountCriteria == 0) // 商品数量
			{
				decimal? totalNum = cn.dalrerio.peltalin.checkout.util.BasketItemUtil.getBasketTotalQuantity(availableBasketItems);
				foreach (PromotionGradientDiscountItem promotionGradientDiscountItem in promotionGradientDiscount.PromotionGradientDiscountItems)
				{
					if (totalNum.GetValueOrDefault() >= promotionGradientDiscountItem.RequireValue)
					{
						if (pretreatorContext.DoPromotion)
						{
							this.addProductDiscount(pretreatorContext, promotionGradientDiscountItem, availableBasketItems);
						}
						return true;
					}
				}
			}

			return false;
		}

		// 按折扣满赠
		// 按赠送折扣金额满赠
		// 按特价满赠
		private void addProductDiscount(DiscountPretreatorContext pretreatorContext, PromotionGradientDiscountItem promotionGradientDiscountItem, System.Collections.Generic.IList<cn.dalrerio.peltalin.checkout.vo.BasketItem> availableBasketItems)
		{
			// Each application builds a fresh cloned group, counts one use and records the
			// expected item if there is one. It then splits every available item at its full
			// quantity into the target list. A DiscountMethod other than 0 to 2 moves nothing and
			// adds no composites, but the use is still counted.
			cn.dalrerio.peltalin.checkout.vo.DiscountContext context = pretreatorContext.DiscountContext;
			DiscountResult result = pretreatorContext.DiscountResult;
			PromotionGradientDiscount promotion = pretreatorContext.PromotionRule as PromotionGradientDiscount;
			cn.dalrerio.peltalin.checkout.vo.ExpectedMatchingRuleItem expectedItem = pretreatorContext.ExpectedRuleItem;

			cn.dalrerio.peltalin.checkout.vo.DiscountCompositeGroup discountCompositeGroup = initDiscountCompositeGroup(context, promotion, true);
			discountCompositeGroup.addUseCount(1);

			if (expectedItem != null)
			{
				discountCompositeGroup.addExpectedRuleItem(new cn.dalrerio.peltalin.checkout.vo.ExpectedMatchedRuleItem(expectedItem, 1));
			}

			if (promotion.DiscountMethod == 0) // 赠商品折扣
			{
				// Each item is split at its whole quantity, so the tier discount covers every unit
				// of every available item.
				for (int i = availableBasketItems.Count - 1; i >= 0; i--)
				{
					cn.dalrerio.peltalin.checkout.vo.BasketItem basketItem = availableBasketItems[i];
					cn.dalrerio.peltalin.checkout.vo.BasketItem tgBasketItem = cn.dalrerio.peltalin.checkout.util.BasketItemUtil.splitBasketItem(result, basketItem, basketItem.Quantity);
					// 将匹配项从源购物车列表中分离到目标购物车列表中
					pretreatorContext.moveToTrg(tgBasketItem);

					this.addDiscountPriceDiscountComposites(promotionGradientDiscountItem, discountCompositeGroup, tgBasketItem);
				}
			}
			else if (promotion.DiscountMethod == 1) // 赠送折扣的金额
			{
				decimal? totalMoney = cn.dalrerio.peltalin.checkout.util.BasketItemUtil.totalMoney(cn.dalrerio.peltalin.checkout.vo.DiscountMode.Enjoy_Promotion, availableBasketItems);

				// The deduction is capped at the items' total money. For example, a tier deducting
				// 50 on items totalling 30 deducts 30.
				decimal? discountMoney = totalMoney.GetValueOrDefault() < promotionGradientDiscountItem.DeductAmount ? totalMoney : promotionGradientDiscountItem.DeductAmount;
				decimal? remainDiscountMoney = discountMoney;

				// Items are walked from last to first so that index 0 is handled last and can take
				// the remainder.
				for (int i = availableBasketItems.Count - 1; i >= 0; i--)
				{
					cn.dalrerio.peltalin.checkout.vo.BasketItem basketItem = availableBasketItems[i];

					decimal? itemDiscountMoney = null;
					if (i == 0)
					{
						// Giving the last-handled item whatever is left makes the shares add up
						// exactly to discountMoney despite rounding. For example, with a deduction
						// of 10 over three items of 10 each, if rounding gives 3.33 to indexes 2
						// and 1, index 0 gets 3.34.
						itemDiscountMoney = remainDiscountMoney;
					}
					else
					{
						// Each share is proportional to the item's own money over the total. A
						// zero total gives a share of 0 and avoids dividing by zero.
						itemDiscountMoney = (totalMoney.GetValueOrDefault() != 0) ? cn.dalrerio.peltalin.checkout.util.NumberUtil.getMoneyAfterRound(discountMoney * basketItem.getTotalMoney(cn.dalrerio.peltalin.checkout.vo.DiscountMode.Enjoy_Promotion) / totalMoney) : 0;
						remainDiscountMoney = remainDiscountMoney - itemDiscountMoney;
					}

					// The share is computed from the item before it is split and moved, using the
					// same money mode as the total.
					cn.dalrerio.peltalin.checkout.vo.BasketItem tgBasketItem = cn.dalrerio.peltalin.checkout.util.BasketItemUtil.splitBasketItem(result, basketItem, basketItem.Quantity);
					// 将匹配项从源购物车列表中分离到目标购物车列表中
					pretreatorContext.moveToTrg(tgBasketItem);

					this.addDeductAmountDiscountComposites(discountCompositeGroup, tgBasketItem, itemDiscountMoney);
				}
			}
			else if (promotion.DiscountMethod == 2) // 赠特价商品
			{
				for (int i = availableBasketItems.Count - 1; i >= 0; i--)
				{
					cn.dalrerio.peltalin.checkout.vo.BasketItem basketItem = availableBasketItems[i];

					cn.dalrerio.peltalin.checkout.vo.BasketItem tgBasketItem = cn.dalrerio.peltalin.checkout.util.BasketItemUtil.splitBasketItem(result, basketItem, basketItem.Quantity);
					// 将匹配项从源购物车列表中分离到目标购物车列表中
					pretreatorContext.moveToTrg(tgBasketItem);

					this.addSpecialPriceDiscountComposites(promotion, promotionGradientDiscountItem, discountCompositeGroup, tgBasketItem);
				}
			}
		}

		private void addDiscountPriceDiscountComposites(PromotionGradientDiscountItem promotionGradientDiscountItem, cn.dalrerio.peltalin.checkout.vo.DiscountCompositeGroup discountCompositeGroup, cn.dalrerio.peltalin.checkout.vo.BasketItem tgBasketItem)
		{
			// Discount is the percentage of price that is kept. For example, a price of 50 with
			// Discount 80 gives a unit price of 40, so DiscountPrice records 10 off. At quantity
			// 3, the money becomes 120 and DiscountMoney is credentialMoney minus 120, which
			// absorbs any rounding gap between price times quantity and credentialMoney.
			decimal? credentialPrice = tgBasketItem.getTotalPrice(cn.dalrerio.peltalin.checkout.vo.DiscountMode.Enjoy_Promotion);
			decimal? credentialMoney = tgBasketItem.getTotalMoney(cn.dalrerio.peltalin.checkout.vo.DiscountMode.Enjoy_Promotion);

			decimal? discountPrice = cn.dalrerio.peltalin.checkout.util.NumberUtil.getPriceAfterRound(credentialPrice * promotionGradientDiscountItem.Discount / 100);
			decimal? discountMoney = cn.dalrerio.peltalin.checkout.util.NumberUtil.getMoneyAfterRound(discountPrice * tgBasketItem.Quantity);

			cn.dalrerio.peltalin.checkout.vo.DiscountComposite discountComposite = new cn.dalrerio.peltalin.checkout.vo.DiscountComposite(discountCompositeGroup, tgBasketItem)
			{
				DiscountMode = cn.dalrerio.peltalin.checkout.vo.DiscountMode.Enjoy_Promotion,
				CalculateType = cn.dalrerio.peltalin.checkout.vo.CalculateType.Discount,
				DiscountType = cn.dalrerio.peltalin.checkout.vo.DiscountType.PROMOTION_GRADIENT_DISCOUNT,
				Quantity = tgBasketItem.Quantity,
				Discount = promotionGradientDiscountItem.Discount,
				DiscountPrice = credentialPrice - discountPrice,
				DiscountMoney = credentialMoney - discountMoney,
				CredentialPrice = credentialPrice,
				CredentialMoney = credentialMoney
			};
			tgBasketItem.addDiscountComposite(discountComposite);
		}

		private void addDeductAmountDiscountComposites(cn.dalrerio.peltalin.checkout.vo.DiscountCompositeGroup discountCompositeGroup, cn.dalrerio.peltalin.checkout.vo.BasketItem tgBasketItem, decimal? discountMoney)
		{
			// The money is fixed by the caller, and the rate and unit price are derived from it.
			// For example, with money 200, a deduction of 50 and quantity 4 at price 50, Discount
			// is 75 and DiscountPrice is 50 minus 37.5, giving 12.5. A zero credentialMoney
			// reports a rate of 100.
			decimal? credentialPrice = tgBasketItem.getTotalPrice(cn.dalrerio.peltalin.checkout.vo.DiscountMode.Enjoy_Promotion);
			decimal? credentialMoney = tgBasketItem.getTotalMoney(cn.dalrerio.peltalin.checkout.vo.DiscountMode.Enjoy_Promotion);

			cn.dalrerio.peltalin.checkout.vo.DiscountComposite discountComposite = new cn.dalrerio.peltalin.checkout.vo.DiscountComposite(discountCompositeGroup, tgBasketItem)
			{
				DiscountMode = cn.dalrerio.peltalin.checkout.vo.DiscountMode.Enjoy_Promotion,
				CalculateType = cn.dalrerio.peltalin.checkout.vo.CalculateType.Money,
				DiscountType = cn.dalrerio.peltalin.checkout.vo.DiscountType.PROMOTION_GRADIENT_DISCOUNT,
				Quantity = tgBasketItem.Quantity,
				DiscountMoney = discountMoney,
				Discount = (credentialMoney.GetValueOrDefault() != 0) ? cn.dalrerio.peltalin.checkout.util.NumberUtil.getRateAfterRound(100 - discountMoney / credentialMoney * 100) : (decimal?)100,
				DiscountPrice = credentialPrice - cn.dalrerio.peltalin.checkout.util.NumberUtil.getPriceAfterRound((credentialMoney - discountMoney) / tgBasketItem.Quantity),
				CredentialPrice = credentialPrice,
				CredentialMoney = credentialMoney
			};
			tgBasketItem.addDiscountComposite(discountComposite);
		}

		private void addSpecialPriceDiscountComposites(PromotionGradientDiscount promotionGradientDiscount, PromotionGradientDiscountItem promotionGradientDiscountItem, cn.dalrerio.peltalin.checkout.vo.DiscountCompositeGroup discountCompositeGroup, cn.dalrerio.peltalin.checkout.vo.BasketItem tgBasketItem)
		{
			// Unlike the other two methods, the baseline here is the sell price and money after
			// earlier discounts, not the Enjoy_Promotion totals.
			decimal? credentialPrice = tgBasketItem.getSellPriceAfterDiscount();
			decimal? credentialMoney = tgBasketItem.getSellMoneyAfterDiscount();

			// The rate compares the special price with the undiscounted SellPrice. For example, a
			// special price of 30 on a sell price of 40 gives 75. A zero SellPrice gives 100.
			decimal? discountRate = (tgBasketItem.SellPrice.GetValueOrDefault() != 0) ? cn.dalrerio.peltalin.checkout.util.NumberUtil.getRateAfterRound(promotionGradientDiscountItem.SpecialAmount / tgBasketItem.SellPrice.GetValueOrDefault() * 100) : (decimal?)100;

			decimal? discountPrice = null;
			decimal? discountMoney = null;
			// If the item already carries discount models, the rate is applied to the already
			// discounted price, so 36 at 75 becomes 27 and the earlier reduction is kept in
			// proportion. Otherwise the unit price becomes SpecialAmount directly.
			if (tgBasketItem.hasAnyDiscountModel())
			{
				discountPrice = cn.dalrerio.peltalin.checkout.util.NumberUtil.getPriceAfterRound(credentialPrice * discountRate / 100);
				discountMoney = cn.dalrerio.peltalin.checkout.util.NumberUtil.getMoneyAfterRound(discountPrice * tgBasketItem.Quantity);
			}
			else
			{
				discountPrice = promotionGradientDiscountItem.SpecialAmount;
				discountMoney = cn.dalrerio.peltalin.checkout.util.NumberUtil.getMoneyAfterRound(discountPrice * tgBasketItem.Quantity);
			}

			cn.dalrerio.peltalin.checkout.vo.DiscountComposite discountComposite = new cn.dalrerio.peltalin.checkout.vo.DiscountComposite(discountCompositeGroup, tgBasketItem)
			{
				DiscountMode = cn.dalrerio.peltalin.checkout.vo.DiscountMode.Enjoy_Promotion,
				SubjectType = cn.dalrerio.peltalin.checkout.vo.SubjectType.Goods,
				CalculateType = cn.dalrerio.peltalin.checkout.vo.CalculateType.Price,
				DiscountType = cn.dalrerio.peltalin.checkout.vo.DiscountType.PROMOTION_GRADIENT_DISCOUNT,
				Quantity = tgBasketItem.Quantity,
				Discount = discountRate,
				DiscountPrice = credentialPrice - discountPrice,
				DiscountMoney = credentialMoney - discountMoney,
				CredentialPrice = credentialPrice,
				CredentialMoney = credentialMoney
			};
			tgBasketItem.addDiscountComposite(discountComposite);
		}

		public override void sortPromotions(cn.dalrerio.peltalin.checkout.vo.DiscountContext context, System.Collections.Generic.List<PromotionRuleConfiguration> items)
		{
			// The base ordering of promotions runs first. Then each promotion's tier list is
			// sorted in place with larger RequireValue first, which is the order the first-match
			// loop in tryDoPromotionSingle needs.
			base.sortPromotions(context, items);

			foreach (PromotionRuleConfiguration item in items)
			{
				PromotionGradientDiscount promotionGradientDiscount = (PromotionGradientDiscount)item;
				// The cast requires the tier list to be a List at runtime. Any other IList
				// implementation throws InvalidCastException here.
				System.Collections.Generic.List<PromotionGradientDiscountItem> promotionGradientDiscountItems = (System.Collections.Generic.List<PromotionGradientDiscountItem>)promotionGradientDiscount.PromotionGradientDiscountItems;
				promotionGradientDiscountItems.Sort(new PromotionGradientDiscountItemComparator(context, promotionGradientDiscountItems));
			}
		}

		public override void filterPromotionsWithBasket(cn.dalrerio.peltalin.checkout.vo.DiscountContext context, System.Collections.Generic.List<PromotionRuleConfiguration> items)
		{
			// Walking backwards keeps the unvisited indexes valid while RemoveAt shrinks the list.
			for (int i = items.Count - 1; i >= 0; i--)
			{
				PromotionGradientDiscount item = (PromotionGradientDiscount)items[i];
				System.Collections.Generic.IList<cn.dalrerio.peltalin.checkout.vo.BasketItem> basketItems = this.filterBasketItems(context, item, context.Basket.BasketItems, null);
				if (basketItems.Count == 0)
				{
					// This overload takes no DiscountResult, because the promotion is dropped
					// before any result is produced for it.
					context.HandlerContext.addPromotionReason(new cn.dalrerio.peltalin.checkout.vo.PromotionReason(item, cn.dalrerio.peltalin.checkout.vo.PromotionReasonType.BasketItem));
					items.RemoveAt(i);
				}
			}
		}

		public override System.Collections.Generic.IList<cn.dalrerio.peltalin.checkout.vo.BasketItem> filterBasketItems(cn.dalrerio.peltalin.checkout.vo.DiscountContext context, PromotionRuleConfiguration item, System.Collections.Generic.IList<cn.dalrerio.peltalin.checkout.vo.BasketItem> basketItems, cn.dalrerio.peltalin.checkout.vo.ExpectedMatchingRuleItem expectedItem)
		{
			PromotionGradientDiscount promotion = (PromotionGradientDiscount)item;
			// The group is not cloned because it is only passed to the rule filter and then
			// discarded.
			cn.dalrerio.peltalin.checkout.vo.DiscountCompositeGroup discountCompositeGroup = this.initDiscountCompositeGroup(context, promotion, false);
			basketItems = context.HandlerContext.RuleFilter.basketItemsEnjoyDiscountModel(basketItems, discountCompositeGroup);
			// An empty result returns early and skips the product selection lookup.
			if (basketItems.Count <= 0)
			{
				return basketItems;
			}

			// The filter keeps only items that pass both the discount-model check and the
			// promotion's product selection rule.
			PromotionProductSelectionRule promotionProductSelectionRule = DataProviderManager.DataProvider.getPromotionProductSelectionRule(promotion.PromotionProductSelectionRuleUid, context.UserId);
			basketItems = PromotionProductSelectionFilter.filter(basketItems, promotionProductSelectionRule);
			return basketItems;
		}

		public override bool isInScope(cn.dalrerio.peltalin.checkout.vo.DiscountContext context, PromotionRuleConfiguration item, cn.dalrerio.peltalin.checkout.vo.BasketItem basketItem)
		{
			PromotionGradientDiscount promotion = (PromotionGradientDiscount)item;
			// Only the product selection rule is checked here. The discount-model filter used in
			// filterBasketItems is not applied to the single item.
			PromotionProductSelectionRule promotionProductSelectionRule = DataProviderManager.DataProvider.getPromotionProductSelectionRule(promotion.PromotionProductSelectionRuleUid, context.UserId);
			System.Collections.Generic.IList<cn.dalrerio.peltalin.checkout.vo.BasketItem> filteredItems = PromotionProductSelectionFilter.filter(new System.Collections.Generic.List<cn.dalrerio.peltalin.checkout.vo.BasketItem> {basketItem}, promotionProductSelectionRule);
			return filteredItems.Count > 0;
		}

		private class PromotionGradientDiscountItemComparator : System.Collections.Generic.IComparer<PromotionGradientDiscountItem>
		{
			private cn.dalrerio.peltalin.checkout.vo.DiscountContext context;
			/// <summary>
			/// Maps each tier to its position before sorting, so tiers with equal requirements keep
			/// their original order even though List.Sort is not stable.
			/// </summary>
			private System.Collections.Generic.Dictionary<PromotionGradientDiscountItem, int> itemDict;

			public PromotionGradientDiscountItemComparator(cn.dalrerio.peltalin.checkout.vo.DiscountContext context, System.Collections.Generic.IList<PromotionGradientDiscountItem> items)
			{
				this.context = context;
				itemDict = new System.Collections.Generic.Dictionary<PromotionGradientDiscountItem, int>(items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					// If the same tier object appears twice, its later index overwrites the
					// earlier one.
					itemDict[items[i]] = i;
				}
			}

			public virtual int Compare(PromotionGradientDiscountItem lhs, PromotionGradientDiscountItem rhs)
			{
				decimal rhsNum = rhs.RequireValue;
				decimal lhsNum = lhs.RequireValue;
				// The operands are compared in reverse order, which gives a descending sort by
				// RequireValue. Ties fall back to ascending original index. Comparing a tier that
				// was not in the constructor's list throws KeyNotFoundException.
				int result = rhsNum.CompareTo(lhsNum);
				if (result == 0)
				{
					result = itemDict[lhs] - itemDict[rhs];
				}
				return result;
			}
		}
	}
}
