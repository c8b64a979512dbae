/*
 * Applies cloud shopping cards as a SHOPPING_CARD discount model. For each card with a positive
 * balance, it keeps the basket items that both the rule filter allows for that model and the card
 * itself covers. It then splits off quantities whose money fits the card's remaining balance and
 * tags each split item with a composite recording its enjoy-promotion price and money. When
 * calculate runs with doCal false, it only checks whether some card could apply. When doCal is
 * true, it processes every card.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.discount;
using cn.dalrerio.peltalin.checkout.discount.rule;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;

namespace PosCheckout.cn.dalrerio.peltalin.checkout.discount.rule
{

	/// <summary>
	/// 云购物卡协同促销规则
	/// </summary>
	public class ShoppingCardDiscountRule : SingleDiscountRule, DiscountRule
	{
		/// <summary>
		/// Each construction passes the new instance to DiscountRegistrator.addRule.
		/// </summary>
		public ShoppingCardDiscountRule()
		{
			DiscountRegistrator.Instance.addRule(this);
		}

		public DiscountModelType getDiscountModelType()
		{
			return DiscountModelType.SHOPPING_CARD;
		}

		/// <summary>
		/// The group's model carries this card's ShoppingCardRule, and tryHandleShoppingCard hands
		/// the group to the rule filter to pick eligible items.
		/// </summary>
		public DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context, DiscountResult result, ShoppingCardRule shoppingCardRule)
		{
			var discountModel = new DiscountModel(getDiscountModelType());
			{
				discountModel.PromotionRuleConfiguration.ShoppingCardRule = shoppingCardRule;
			}
			var discountCompositeGroup = new DiscountCompositeGroup(discountModel);
			return discountCompositeGroup;
		}

		/// <summary>
		/// When doCal is false, the method returns true at the first card that could apply and
		/// changes nothing. When doCal is true, every card is handled, and the result is true if
		/// any card was applied.
		/// </summary>
		public bool calculate(DiscountContext context, DiscountResult result, bool doCal)
		{
			if (!isOpenShoppingCardDiscount(context, result))
			{
				return false;
			}
			bool anyApplied = false;
			foreach (ShoppingCard shoppingCard in result.DiscountContext.DiscountCredential.ShoppingCards)
			{
				// A null balance counts as 0 through GetValueOrDefault, so that card is skipped.
				if (shoppingCard.Balance.GetValueOrDefault().CompareTo(default(decimal)) <= 0)
				{
					continue;
				}
				if (this.tryHandleShoppingCard(context, result, shoppingCard, doCal))
				{
					anyApplied = true;
					if (!doCal)
					{
						return true;
					}
				}
			}
			return anyApplied;
		}

		public bool isOpenShoppingCardDiscount(DiscountContext context, DiscountResult result)
		{
			// The gate requires the ApplyShoppingCard flag, at least one card, and a true result
			// from DiscountSwitch for the current user.
			if (!context.DiscountCredential.ApplyShoppingCard || context.DiscountCredential.ShoppingCards.Count <= 0)
			{
				return false;
			}
			if (!DiscountSwitch.shoppingCardUnsuperPromotion(new int?(context.UserId)))
			{
				return false;
			}
			return true;
		}

		private bool tryHandleShoppingCard(DiscountContext context, DiscountResult result, ShoppingCard shoppingCard, bool doCal)
		{
			DiscountCompositeGroup discountCompositeGroup = this.initDiscountCompositeGroup(context, result, shoppingCard.ShoppingCardRule);
			IList<BasketItem> basketItems = context.HandlerContext.RuleFilter.basketItemsEnjoyDiscountModel(result.DiscountBasketItems, discountCompositeGroup);
			basketItems = BasketItemUtil.filterByShoppingCard(basketItems, shoppingCard);
			if (basketItems.Count <= 0)
			{
				return false;
			}
			// The remaining balance is the card's balance minus what the result already records as
			// used for this card. For example, a balance of 100 with 30 used leaves 70. If either
			// value is null, the lifted subtraction yields null, which counts as 0 and returns
			// false.
			decimal? remainingMoney = shoppingCard.Balance - result.getShoppingCardUnpayUseMoney(shoppingCard);
			if (remainingMoney.GetValueOrDefault().CompareTo(default(decimal)) <= 0)
			{
				return false;
			}
			if (!doCal)
			{
				return true;
			}
			discountCompositeGroup.addUseCount(1);
			// Sorting descending and then looping from the last index visits the items in the
			// reverse of that sorted order.
			context.HandlerContext.SortCalculator.sort(basketItems, BasketItemSortType.DESC);
			for (int i = basketItems.Count - 1; i >= 0; i--)
			{
				BasketItem basketItem = basketItems[i];
				decimal? totalMoney = basketItem.getTotalMoney(new DiscountMode?(DiscountMode.Enjoy_Promotion));
				// Items whose enjoy-promotion money is zero are skipped.
				if (!(totalMoney.GetValueOrDefault().CompareTo(default(decimal)) == 0))
				{
					decimal? quantity = basketItem.Quantity;
					// When an item costs more than the remaining balance, the quantity is cut to
					// remaining divided by price, rounded up at the quantity's decimal digits. For
					// example, with a remaining balance of 25, a price of 10 and zero digits, 2.5
					// becomes 3. The split then costs 30, which leaves -5 and ends the loop.
					if (remainingMoney < totalMoney)
					{
						decimal? totalPrice = basketItem.getTotalPrice(new DiscountMode?(DiscountMode.Enjoy_Promotion));
						int decimalDigit = NumberUtil.getDecimalDigit(basketItem.Quantity);
						quantity = NumberUtil.ceiling(remainingMoney / totalPrice, decimalDigit);
					}
					if (quantity.GetValueOrDefault().CompareTo(default(decimal)) > 0)
					{
						BasketItem usedBasketItem = BasketItemUtil.splitBasketItem(result, basketItem, quantity);
						this.addDiscountComposite(discountCompositeGroup, usedBasketItem);
						totalMoney = usedBasketItem.getTotalMoney(new DiscountMode?(DiscountMode.Enjoy_Promotion));
						remainingMoney = remainingMoney - totalMoney;
						// The loop stops once the balance reaches zero or below, so the remaining
						// items keep their full quantity.
						if (!(remainingMoney.GetValueOrDefault().CompareTo(default(decimal)) > 0))
						{
							break;
						}
					}
				}
			}
			// This returns true once eligible items and a positive balance exist, even if no item
			// was split.
			return true;
		}

		/// <summary>
		/// The composite records a Discount of 100 with zero discount price and money, while
		/// CredentialPrice and CredentialMoney carry the split item's enjoy-promotion totals.
		/// </summary>
		private void addDiscountComposite(DiscountCompositeGroup discountCompositeGroup, BasketItem basketItem)
		{
			decimal? totalPrice = basketItem.getTotalPrice(new DiscountMode?(DiscountMode.Enjoy_Promotion));
			decimal? totalMoney = basketItem.getTotalMoney(new DiscountMode?(DiscountMode.Enjoy_Promotion));
			var discountComposite = new DiscountComposite(discountCompositeGroup, basketItem);
			{
				discountComposite.DiscountMode = new DiscountMode?(DiscountMode.Enjoy_Promotion);
				discountComposite.CalculateType = CalculateType.Discount;
				discountComposite.DiscountType = DiscountType.NONE;
				discountComposite.Quantity = basketItem.Quantity;
				discountComposite.Discount = new decimal?(new decimal(100));
				discountComposite.DiscountPrice = new decimal?(default(decimal));
				discountComposite.DiscountMoney = new decimal?(default(decimal));
				discountComposite.CredentialPrice = totalPrice;
				discountComposite.CredentialMoney = totalMoney;
			}
			basketItem.addDiscountComposite(discountComposite);
		}
	}
}
