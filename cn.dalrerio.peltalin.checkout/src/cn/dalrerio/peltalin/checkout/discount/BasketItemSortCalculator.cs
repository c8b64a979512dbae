/*
 * Orders basket items by their total original price under the Enjoy_Promotion mode. getSortPrices
 * builds the ascending list of distinct prices across the whole basket in the context, once per
 * instance. sort groups a given list by price and refills it in place by walking that cached list
 * forward or backward.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount
{
	public class BasketItemSortCalculator
	{
		private List<decimal> sortPrices;
		private DiscountContext context;

		public BasketItemSortCalculator(DiscountContext context)
		{
			this.context = context;
		}

		public List<decimal> getSortPrices()
		{
			// The list is cached after the first call, so later changes to the basket do not alter
			// it.
			if (sortPrices != null)
			{
				return sortPrices;
			}
			sortPrices = new List<decimal>();
			foreach (BasketItem basketItem in context.Basket.BasketItems)
			{
				decimal price = getBasketItemPrice(basketItem);
				// Duplicate prices are dropped, e.g. items priced 5, 3, 5 give [3, 5].
				if (!sortPrices.Contains(price))
				{
					sortPrices.Add(price);
				}
			}
			sortPrices.Sort();
			return sortPrices;
		}

		private decimal getBasketItemPrice(BasketItem basketItem)
		{
			return basketItem.getTotalOriginalPrice(new DiscountMode?(DiscountMode.Enjoy_Promotion)).Value;
		}

		public void sort(IList<BasketItem> basketItems, BasketItemSortType sortType)
		{
			if (!(basketItems.Count > 1))
			{
				return;
			}
			// Items that share a price keep their input order inside their group, e.g. prices 5,
			// 3, 5 sorted ASC give the 3 item, then both 5 items as given.
			Dictionary<decimal, List<BasketItem>> basketItemDict = new Dictionary<decimal, List<BasketItem>>();
			foreach (BasketItem basketItem in basketItems)
			{
				decimal price = getBasketItemPrice(basketItem);
				List<BasketItem> itemsAtPrice;
				if (!basketItemDict.TryGetValue(price, out itemsAtPrice))
				{
					itemsAtPrice = new List<BasketItem>();
					basketItemDict[price] = itemsAtPrice;
				}
				itemsAtPrice.Add(basketItem);
			}
			List<decimal> sortPrices = getSortPrices();
			basketItems.Clear();
			if (sortType == BasketItemSortType.ASC)
			{
				for (int i = 0; i <= sortPrices.Count - 1; i++)
				{
					addSortBasketItem((List<BasketItem>)basketItems, basketItemDict, sortPrices[i]);
				}
			}
			else
			{
				for (int j = sortPrices.Count - 1; j >= 0; j--)
				{
					addSortBasketItem((List<BasketItem>)basketItems, basketItemDict, sortPrices[j]);
				}
			}
		}

		private void addSortBasketItem(List<BasketItem> sortBasketItems, Dictionary<decimal, List<BasketItem>> basketItemDict, decimal price)
		{
			List<BasketItem> itemsAtPrice;
			if (!basketItemDict.TryGetValue(price, out itemsAtPrice))
			{
				return;
			}
			sortBasketItems.AddRange(itemsAtPrice);
		}
	}
}
