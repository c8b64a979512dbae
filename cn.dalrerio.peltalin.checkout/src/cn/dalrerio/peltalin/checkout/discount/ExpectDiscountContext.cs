/*
 * Holds the data for the forced expectation pass of adjustable handlers. It keeps the original
 * order total and the total after forced changes, the expected rule items, the shopping card money
 * used per basket item and the discounted basket items. parseShoppingCardUseMoney folds the
 * per-item money into totals per batch uid and caches them.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount
{

    /// <summary>
    /// 期望优惠上下文
    /// </summary>
	public class ExpectDiscountContext
	{
		/// <summary>
		/// 
		/// 整单原始金额
		/// 
		/// </summary>
		private decimal? totalMoney = 0;
		/// <summary>
		/// 
		/// 强制修改后优惠前整单应收金额(折扣商品附加差额）
		/// 
		/// </summary>
		private decimal? totalAmountAfterDiscountAppliedWithAdditionalPrice = 0;

		private IList<ExpectedMatchingRuleItem> expectedRuleItems = new List<ExpectedMatchingRuleItem>();
		private IDictionary<BasketItem, decimal?> shoppingCardUseMoney = new Dictionary<BasketItem, decimal?>();
		private IList<BasketItem> discountBasketItems = new List<BasketItem>();
		/// <summary>
		/// Stays null until the first parseShoppingCardUseMoney call fills it.
		/// </summary>
		private IDictionary<long?, decimal?> shoppingCardUseMoneyCache;

		public virtual decimal? TotalMoney
		{
			get
			{
				return totalMoney;
			}
			set
			{
				this.totalMoney = value;
			}
		}

		public virtual decimal? TotalAmountAfterDiscountAppliedWithAdditionalPrice
		{
			get
			{
				return totalAmountAfterDiscountAppliedWithAdditionalPrice;
			}
			set
			{
				this.totalAmountAfterDiscountAppliedWithAdditionalPrice = value;
			}
		}


		public virtual IList<ExpectedMatchingRuleItem> ExpectedRuleItems
		{
			get
			{
				return expectedRuleItems;
			}
			set
			{
				this.expectedRuleItems = value;
			}
		}


		/// <summary>
		/// Built once and then returned as is, so later changes to ShoppingCardUseMoney are not
		/// reflected. Items sharing a BatchUid are summed: 10 and 5 under batch 7 give {7: 15}. A
		/// null amount makes that batch's sum null through lifted decimal addition.
		/// </summary>
		public virtual IDictionary<long?, decimal?> parseShoppingCardUseMoney()
		{
			if (shoppingCardUseMoneyCache != null)
			{
				return shoppingCardUseMoneyCache;
			}
			shoppingCardUseMoneyCache = new Dictionary<long?, decimal?>();
			foreach (BasketItem basketItem in shoppingCardUseMoney.Keys)
			{
				decimal? useMoney = shoppingCardUseMoney[basketItem];
				decimal? original;
				if (!shoppingCardUseMoneyCache.TryGetValue(basketItem.BatchUid, out original))
				{
					original = 0;
				}
				shoppingCardUseMoneyCache[basketItem.BatchUid] = original + useMoney;
			}
			return shoppingCardUseMoneyCache;
		}

		public virtual IDictionary<BasketItem, decimal?> ShoppingCardUseMoney
		{
			get
			{
				return shoppingCardUseMoney;
			}
			set
			{
				this.shoppingCardUseMoney = value;
			}
		}


		public virtual IList<BasketItem> DiscountBasketItems
		{
			get
			{
				return discountBasketItems;
			}
			set
			{
				this.discountBasketItems = value;
			}
		}

	}
}
