/*
 * Runs the pay-fee allocation once per instance over the result's discounted basket items. It
 * first spreads the service fee, less rounding, over the items. Next it runs the bound
 * shopping-card allocation and snapshots those amounts as the must amounts. Last it runs the
 * default shopping-card and prepaid-card allocation into the same PayFeeContext.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount
{
	public class PayFeeCalculation
	{
		private PayFeeContext payFeeContext;
		private DiscountContext context;
		private DiscountResult result;
		private DiscountPrepaidCardCalculation prepaidCardCalculation;
		private DiscountShoppingCardCalculation shoppingCardCalculation;

		public PayFeeCalculation(DiscountContext context, DiscountResult result)
		{
			this.context = context;
			this.result = result;
			prepaidCardCalculation = new DiscountPrepaidCardCalculation(context, result);
			shoppingCardCalculation = new DiscountShoppingCardCalculation(context, result);
		}

		public virtual void calculate()
		{
			// A second call does nothing, since the context is built only once.
			if (payFeeContext != null)
			{
				return;
			}
            payFeeContext = new PayFeeContext(result.DiscountBasketItems);
            shareExt2BasketItem();
            calculateMust();
            calculateDefault();
		}

		private void calculateMust()
		{
			shoppingCardCalculation.calculateBind(payFeeContext);
			// New dictionaries copy the amounts, so later additions from the default step don't
			// change the must snapshot.
			payFeeContext.BasketItemMustAmount = new Dictionary<BasketItem, decimal?>(payFeeContext.BasketItemAmount);
			payFeeContext.ShoppingCardMustAmount = new Dictionary<ShoppingCard, decimal?>(payFeeContext.ShoppingCardAmount);
			payFeeContext.PrepaidCardMustAmount = new Dictionary<PrepaidCard, decimal?>(payFeeContext.PrepaidCardAmount);
		}

		private void calculateDefault()
		{
			shoppingCardCalculation.calculateDefault(payFeeContext);
			prepaidCardCalculation.calculateDefault(payFeeContext);
		}

		private void shareExt2BasketItem()
		{
			decimal? extMoney = -1 * result.Rounding + result.ServiceFeeWithTax;
			if (extMoney == 0)
			{
				return;
			}
			decimal? totalMoney = BasketItemUtil.totalSellMoney(payFeeContext.BasketItems);
			if (totalMoney == 0)
			{
				// With no sell money to weigh the items by, the whole extra goes to the first
				// item.
				if (payFeeContext.BasketItems.Count > 0)
				{
					BasketItem basketItem = payFeeContext.BasketItems[0];
					payFeeContext.BasketItemExt[basketItem] = extMoney;
				}
				return;
			}
			decimal? remainMoney = totalMoney;
			decimal? currentExtMoney = extMoney;
			for (int i = 0; i < payFeeContext.BasketItems.Count; i++)
			{
				BasketItem basketItem = payFeeContext.BasketItems[i];
				decimal? tempBasketItemMoney = basketItem.getSellMoney();
				remainMoney = remainMoney - tempBasketItemMoney;
				// The item that brings the remaining sell money to zero takes whatever extra is
				// left, which absorbs rounding; e.g. items of 60 and 40 sharing 10 get 6, then the
				// leftover 4.
				if (remainMoney == 0)
				{
					payFeeContext.BasketItemExt[basketItem] = currentExtMoney;
					break;
				}
				decimal? rate = NumberUtil.getRateAfterRound(tempBasketItemMoney / totalMoney);
				decimal? shareMoney = NumberUtil.getMoneyAfterRound(extMoney * rate);
				currentExtMoney = currentExtMoney - shareMoney;
				payFeeContext.BasketItemExt[basketItem] = shareMoney;
			}
		}
	}
}
