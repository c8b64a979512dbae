/*
 * Orders basket items by their total price under a discount mode, ascending when compareMethod is
 * 1 and descending for any other value. On equal prices it falls back to each item's position in
 * the DiscountResult's DiscountBasketItems, so items that tie keep that list's order, reversed
 * when descending.
 */
using System;
using System.Collections.Generic;

using cn.dalrerio.peltalin.checkout.discount;


namespace cn.dalrerio.peltalin.checkout.vo
{ 
	public class BasketItemPriceComparator : IComparer<BasketItem> 
	{
		private DiscountResult discountResult;
		
		/// <summary>
		/// Used by the one-argument constructor, which also keeps ascending order.
		/// </summary>
		private DiscountMode? discountMode = DiscountMode.Enjoy_Promotion;
		
		// 1升序, -1降序
		private int compareMethod = 1;

		public BasketItemPriceComparator(DiscountResult discountResult)
		{
			this.discountResult = discountResult;
		}

		public BasketItemPriceComparator(DiscountResult discountResult, DiscountMode? discountMode, int compareMethod)
		{
			this.discountResult = discountResult;
			this.discountMode = discountMode;
			this.compareMethod = compareMethod;
		}

		public virtual int Compare(BasketItem l, BasketItem r)
		{
            Decimal? lPrice = l.getTotalPrice(discountMode);
            Decimal? rPrice = r.getTotalPrice(discountMode);
			// A null price on either side counts as 0.
			if (lPrice.GetValueOrDefault().CompareTo(rPrice.GetValueOrDefault()) > 0)
			{
                if (compareMethod == 1)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
			}
			else if (lPrice.GetValueOrDefault().CompareTo(rPrice.GetValueOrDefault()) < 0)
			{
                if (compareMethod == 1)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
			}
			else
			{
				int lPosition = getPosition(l);
				int rPosition = getPosition(r);

                if (compareMethod == 1)
                {
                    // Example: both priced 10, l at index 2 (position 3) and r at index 0
                    // (position 1); ascending returns 2, so r sorts first.
                    return lPosition - rPosition;
                }
                else
                {
                    return rPosition - lPosition;
                }
			}
		}

		/// <summary>
		/// Finds the item by reference and returns its 1-based index, or 0 when it is absent, so an
		/// absent item sorts ahead of listed ones in ascending order. Each call scans the whole
		/// list.
		/// </summary>
		private int getPosition(BasketItem basketItem)
		{
			for (int i = 0; i < this.discountResult.DiscountBasketItems.Count; i++) {
				if (this.discountResult.DiscountBasketItems[i] == basketItem) {
					return i + 1;
				}
			}

			return 0;
		}
	} 
}
