/*
 * Spends prepaid card balances across the basket items that each card's rule allows. For each card
 * in the credential, calculateDefault first runs a trial allocation against empty dictionaries to
 * set CanUseAmount. It then runs a real allocation that writes into the PayFeeContext dictionaries
 * and sets RealUseAmount. Both runs go through calculateBasketItems, which fills items greedily in
 * list order. They also use getBasketItemRemainMoney, which counts each item's taxed total plus
 * its extra share, minus what is already charged to it.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.discount.rule.promotion;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount
{
	public class DiscountPrepaidCardCalculation
	{
		private DiscountContext context;
		private DiscountResult result;

		public DiscountPrepaidCardCalculation(DiscountContext context, DiscountResult result)
		{
			this.context = context;
			this.result = result;
		}

		public void calculateDefault(PayFeeContext payFeeContext)
		{
			if (!(context.DiscountCredential.PrepaidCards.Count > 0))
			{
				return;
			}

			// Cards are handled in credential order, so an earlier card's real allocation reduces
			// what is left on the items for later cards.
			foreach (PrepaidCard prepaidCard in context.DiscountCredential.PrepaidCards)
			{
				calculateCanUseAmount(payFeeContext, prepaidCard);
				calculateUseAmount(payFeeContext, prepaidCard);
			}
		}

		private void calculateUseAmount(PayFeeContext payFeeContext, PrepaidCard prepaidCard)
		{
			// The requested amount is UseAmount when it is positive, otherwise the full Balance;
			// e.g. UseAmount 0 and Balance 50, with 20 already recorded for the card, leaves 30 to
			// place.
			decimal? inputUseAmount = prepaidCard.UseAmount.GetValueOrDefault() > decimal.Zero ? prepaidCard.UseAmount : prepaidCard.Balance;
			decimal? alreadyUseMoney;
			if (!payFeeContext.PrepaidCardAmount.TryGetValue(prepaidCard, out alreadyUseMoney))
			{
				alreadyUseMoney = decimal.Zero;
			}
			decimal? remainUseMoney = inputUseAmount - alreadyUseMoney;
			// When the request is already covered, nothing more is allocated and the recorded
			// amount stands as the real use.
			if (remainUseMoney.GetValueOrDefault().CompareTo(decimal.Zero) <= 0)
			{
				prepaidCard.RealUseAmount = alreadyUseMoney;
				return;
			}
			calculateBasketItems(payFeeContext, payFeeContext.PrepaidCardAmount, payFeeContext.BasketItemAmount, prepaidCard, remainUseMoney);

			if (!payFeeContext.PrepaidCardAmount.TryGetValue(prepaidCard, out alreadyUseMoney))
			{
				alreadyUseMoney = decimal.Zero;
			}
			prepaidCard.RealUseAmount = alreadyUseMoney;
		}

		private void calculateCanUseAmount(PayFeeContext payFeeContext, PrepaidCard prepaidCard)
		{
			decimal? canUseAmount = prepaidCard.Balance;
			if (!(canUseAmount.GetValueOrDefault().CompareTo(decimal.Zero) > 0))
			{
				prepaidCard.CanUseAmount = decimal.Zero;
				return;
			}
			// Fresh dictionaries keep this trial run out of payFeeContext, so it measures the
			// balance against each item's full remaining amount and ignores what other cards have
			// taken.
			IDictionary<PrepaidCard, decimal?> prepaidCardUses = new Dictionary<PrepaidCard, decimal?>();
			IDictionary<BasketItem, decimal?> basketItemUses = new Dictionary<BasketItem, decimal?>();
			calculateBasketItems(payFeeContext, prepaidCardUses, basketItemUses, prepaidCard, canUseAmount);

			decimal? alreadyUseMoney;
			if (!prepaidCardUses.TryGetValue(prepaidCard, out alreadyUseMoney))
			{
				alreadyUseMoney = decimal.Zero;
			}
			prepaidCard.CanUseAmount = alreadyUseMoney;
		}

		private void calculateBasketItems(PayFeeContext payFeeContext, IDictionary<PrepaidCard, decimal?> prepaidCardUses, IDictionary<BasketItem, decimal?> basketItemUses, PrepaidCard prepaidCard, decimal? prepaidCardRemainMoney)
		{
			IList<BasketItem> bindBasketItems = PrepaidCardProductSelectionFilter.filter(payFeeContext.BasketItems, prepaidCard.PrepaidCardRule);
			foreach (BasketItem basketItem in bindBasketItems)
			{
				decimal? basketItemRemainMoney = getBasketItemRemainMoney(payFeeContext.BasketItemExt, basketItemUses, basketItem);
				if (!(basketItemRemainMoney.GetValueOrDefault().CompareTo(decimal.Zero) > 0))
				{
					continue;
				}
				decimal? canUseMoney = new decimal?(decimal.Zero);
				// Each item takes the smaller of the card's remainder and the item's remainder;
				// e.g. a card with 50 over items with 30 and 40 left gives 30, then 20, and stops.
				if (prepaidCardRemainMoney.GetValueOrDefault().CompareTo(basketItemRemainMoney) > 0)
				{
					canUseMoney = basketItemRemainMoney;
				}
				else
				{
					canUseMoney = prepaidCardRemainMoney;
				}
				addBasketItemUseMoney(basketItemUses, basketItem, canUseMoney);
				addPrepaidCardUseMoney(prepaidCardUses, prepaidCard, canUseMoney);
				basketItemRemainMoney = basketItemRemainMoney - canUseMoney;
				prepaidCardRemainMoney = prepaidCardRemainMoney - canUseMoney;
				if (!(prepaidCardRemainMoney.GetValueOrDefault().CompareTo(decimal.Zero) > 0))
				{
					break;
				}
			}
		}

		private void addBasketItemUseMoney(IDictionary<BasketItem, decimal?> basketItemUses, BasketItem basketItem, decimal? money)
		{
			decimal? currentMoney;
			if (!basketItemUses.TryGetValue(basketItem, out currentMoney))
			{
				currentMoney = decimal.Zero;
			}
			basketItemUses[basketItem] = currentMoney + money;
		}

		private void addPrepaidCardUseMoney(IDictionary<PrepaidCard, decimal?> prepaidCardUses, PrepaidCard prepaidCard, decimal? money)
		{
			decimal? currentMoney;
			if (!prepaidCardUses.TryGetValue(prepaidCard, out currentMoney))
			{
				currentMoney = decimal.Zero;
			}
			prepaidCardUses[prepaidCard] = currentMoney + money;
		}

		private decimal? getBasketItemRemainMoney(IDictionary<BasketItem, decimal?> basketItemExt, IDictionary<BasketItem, decimal?> basketItemUses, BasketItem basketItem)
		{
			decimal? useMoney;
			if (!basketItemUses.TryGetValue(basketItem, out useMoney))
			{
				useMoney = decimal.Zero;
			}
			decimal? extMoney;
			if (!basketItemExt.TryGetValue(basketItem, out extMoney))
			{
				extMoney = decimal.Zero;
			}
			// The extra share from the service fee and rounding is added, so it can raise or lower
			// the amount a card can cover on this item.
			return basketItem.getTotalMoneyWithTax(null) - useMoney + extMoney;
		}
	}
}
