/*
 * Static helpers over lists of BasketItemDiscount used while computing checkout discounts:
 * filtering by product or promotion rule, flattening to basket items, summing discount money, deep
 * copying and rounding a total. Split and merge work in opposite directions:
 * splitBasketItemDiscounts breaks splittable entries into pieces of quantity 1, while
 * mergeBasketItemDiscounts folds entries back together. In that merge,
 * shallMergeBasketItemDiscount decides whether two entries fit and the two-entry overload moves
 * the basket items across. Both merge steps group basket items by getMatchKey and leave the finer
 * per-item test to BasketItemUtil.
 */
using System;
using System.Collections.Generic;

using RoundingType = cn.dalrerio.peltalin.checkout.vo.RoundingType;
using cn.dalrerio.peltalin.checkout.discount;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;

namespace PosCheckout.cn.dalrerio.peltalin.checkout.util
{
	public class BasketItemDiscountUtil
	{
        /// <summary>
        /// Returns a new list holding the entries whose ProductUid equals productUid, in source
        /// order; the entries themselves are shared, not copied.
        /// </summary>
        public static IList<BasketItemDiscount> getBasketItemDiscounts(ICollection<BasketItemDiscount> basketItemDiscounts, long productUid)
        {
            IList<BasketItemDiscount> rs = new List<BasketItemDiscount>();
            foreach (BasketItemDiscount basketItemDiscount in basketItemDiscounts)
            {
                if (basketItemDiscount.ProductUid == productUid)
                {
                    rs.Add(basketItemDiscount);
                }
            }

            return rs;
        }

        public static IList<BasketItemDiscount> getBasketItemDiscountsByPromotionRuleUid(ICollection<BasketItemDiscount> basketItemDiscounts, long promotionRuleUid)
		{
			IList<BasketItemDiscount> rs = new List<BasketItemDiscount>();
			foreach (BasketItemDiscount basketItemDiscount in basketItemDiscounts)
			{
				// PromotionRuleUid is nullable, so entries with no rule are never returned,
				// whatever uid is passed.
				if (basketItemDiscount.PromotionRuleUid != null && basketItemDiscount.PromotionRuleUid == promotionRuleUid)
				{
					rs.Add(basketItemDiscount);
				}
			}

			return rs;
		}

        // 应用取整规则
        public static Decimal? getRounding(Decimal? total, RoundingType roundingType) {

            Decimal? newTotal = total;
            Decimal? rounding = 0m;

            if (total > 0)
            {
                if (roundingType == RoundingType.ROUNDING_FEN)
                {
                    newTotal = Math.Round((Decimal)total, 2, MidpointRounding.AwayFromZero);
                }
                else if (roundingType == RoundingType.ROUNDING_JIAO)
                {
                    newTotal = Math.Round((Decimal)total, 1, MidpointRounding.AwayFromZero);
                }
                else if (roundingType == RoundingType.WIPE_ZERO_FEN)
                {
                    // Keeps one decimal place by truncating: 12.39 × 10 = 123.9, truncated to 123,
                    // times 0.1 gives 12.3, so the rounding amount is 0.09.
                    newTotal = Math.Truncate((Decimal)total * (10)) * (0.1m);
                }
                else if (roundingType == RoundingType.WIPE_ZERO_JIAO)
                {
                    newTotal = Math.Truncate((Decimal)total);
                }
                else if (roundingType == RoundingType.ROUNDING_YUAN)
                {
                    newTotal = Math.Round((Decimal)total, 0, MidpointRounding.AwayFromZero);
                }
                //以防万一取整取出小数，1.2
                rounding = total - newTotal;
            }

            // Rounds the difference to four places, so decimal noise left by the
            // truncate-and-scale steps does not reach the caller.
            return Math.Round((decimal)rounding, 4, MidpointRounding.AwayFromZero);
        }

		/// <summary>
		/// Flattens every entry's BasketItems into one list in order; the items are the same
		/// objects the entries hold.
		/// </summary>
		public static IList<BasketItem> extractBasketItems(IList<BasketItemDiscount> basketItemDiscounts)
		{
			List<BasketItem> basketItems = new List<BasketItem>();
			foreach (BasketItemDiscount basketItemDiscount in basketItemDiscounts)
			{
				basketItems.AddRange(basketItemDiscount.BasketItems);
			}

			return basketItems;
        }

        //统计总的优惠
        public static Decimal? getTotalPromotionRuleAmount(IList<BasketItemDiscount> basketItemDiscounts, PromotionRuleConfiguration promotionRuleConfiguration)
        {
            Decimal? total = 0.0M;

            foreach (BasketItemDiscount basketItemDiscount in basketItemDiscounts)
            {
                total = total + basketItemDiscount.getDiscountMoney(null, null, promotionRuleConfiguration);
            }

            return total;
        }

        public static IList<BasketItemDiscount> deepcopy(IList<BasketItemDiscount> source)
        {
            IList<BasketItemDiscount> rs = new List<BasketItemDiscount>();
            foreach (BasketItemDiscount basketItemDiscount in source)
            {
                rs.Add(deepcopy(basketItemDiscount));
            }
            return rs;
        }

        public static BasketItemDiscount deepcopy(BasketItemDiscount source)
        {
            // Clone alone would leave the copy sharing its BasketItems list with the source, so
            // the list is replaced with a deep copy to keep later changes to either side apart.
            BasketItemDiscount rs = (BasketItemDiscount)source.Clone();
            rs.BasketItems = BasketItemUtil.deepcopy(source.BasketItems);
            return rs;
        }

        public static bool isMatchPromotionRule(PromotionRuleConfiguration credential1, PromotionRuleConfiguration credential2)
        {
            return credential1.isMatch(credential2);
        }

        public static IList<BasketItemDiscount> splitBasketItemDiscounts(DiscountResult discountResult, IList<BasketItemDiscount> basketItemDiscounts) {
            IList<BasketItemDiscount> rs = new List<BasketItemDiscount>();
            foreach (BasketItemDiscount basketItemDiscount in basketItemDiscounts) 
			{
				// Only the first basket item's DisableMergeAndSplit decides whether the entry may
				// be split; any value other than 0 keeps the entry whole.
				if (basketItemDiscount.BasketItems[0].DisableMergeAndSplit == 0) 
				{
					// Each pass takes one unit off into a new entry. The loop ends only when the
					// source's Quantity is at most 1, so it depends on splitByQuantity lowering
					// that quantity. Quantity 3 gives two split entries and then the source
					// itself, last, holding the remaining 1.
					while (true)
                    {
                        if (basketItemDiscount.Quantity.GetValueOrDefault() <= 1)
                        {
                            rs.Add(basketItemDiscount);
                            break;
                        }

                        BasketItemDiscount splittedBasketItemDiscount = basketItemDiscount.splitByQuantity(1);
                        rs.Add(splittedBasketItemDiscount);
                    }
                } 
				else 
				{
                    rs.Add(basketItemDiscount);
                }
            }

            return rs;
        }

        /// <summary>
        /// First-fit merge: each entry is normalised with mergeBasketItem and then folded into the
        /// first entry already in the result that accepts it, or added as a new entry. An entry
        /// that has been folded in is left out of the result, with its quantity set to 0 and its
        /// BasketItems emptied.
        /// </summary>
        public static IList<BasketItemDiscount> mergeBasketItemDiscounts(DiscountResult discountResult, IList<BasketItemDiscount> basketItemDiscounts)
        {
            IList<BasketItemDiscount> rs = new List<BasketItemDiscount>();
            foreach (BasketItemDiscount basketItemDiscount in basketItemDiscounts)
            {
                basketItemDiscount.mergeBasketItem();

                bool merged = false;

                foreach (BasketItemDiscount existedBasketItemDiscount in rs)
                {
                    if (shallMergeBasketItemDiscount(discountResult, existedBasketItemDiscount, basketItemDiscount))
                    {
                        mergeBasketItemDiscounts(discountResult, existedBasketItemDiscount, basketItemDiscount);
                        merged = true;
                        break;
                    }
                }

                if (!merged)
                {
                    rs.Add(basketItemDiscount);
                }
            }

            return rs;
        }

        public static void mergeBasketItemDiscounts(DiscountResult discountResult, BasketItemDiscount basketItemDiscount1, BasketItemDiscount basketItemDiscount2)
        {
            // Indexes the first entry's items by match key so that each item of the second entry
            // is compared only with items that share its key.
            IDictionary<String, IList<BasketItem>> basketItemGroup = new Dictionary<String, IList<BasketItem>>();
            foreach (BasketItem basketItem in basketItemDiscount1.BasketItems)
            {
                String matchKey = basketItem.getMatchKey();
                IList<BasketItem> existedBasketItems = null;
                if (!basketItemGroup.TryGetValue(matchKey, out existedBasketItems))
                {
                    existedBasketItems = new List<BasketItem>();
                    basketItemGroup[matchKey] = existedBasketItems;
                }
                existedBasketItems.Add(basketItem);
            }

            // Walks backwards because each item is removed from the second entry's list while the
            // loop runs; going forwards would skip items.
            for (int i = basketItemDiscount2.BasketItems.Count - 1; i >= 0; i--)
            {
                BasketItem basketItem = basketItemDiscount2.BasketItems[i];
                basketItemDiscount2.BasketItems.Remove(basketItem);

                bool merged = false;
                String matchKey = basketItem.getMatchKey();
                IList<BasketItem> existedBasketItems = null;
                if (basketItemGroup.TryGetValue(matchKey, out existedBasketItems))
                {
                    foreach (BasketItem existedBasketItem in existedBasketItems)
                    {
                        if (BasketItemUtil.shallMergeBasketItemExceptMatchKey(discountResult, existedBasketItem, basketItem))
                        {
                            BasketItemUtil.mergeBasketItems(discountResult, existedBasketItem, basketItem);
                            merged = true;
                            break;
                        }
                    }
                }

                if (!merged)
                {
                    // An item appended here is not added to the index, so a later item from the
                    // same second entry cannot merge into it.
                    basketItemDiscount1.BasketItems.Add(basketItem);
                }
            }

            // Nullable addition, so a null quantity on either side makes the merged quantity null;
            // the second entry ends at 0.
            basketItemDiscount1.Quantity = basketItemDiscount1.Quantity + basketItemDiscount2.Quantity;
            basketItemDiscount2.Quantity = 0M;
        }

        /// <summary>
        /// True only when product and promotion rule uids are equal and every item of the second
        /// entry has an item of the first with the same match key that BasketItemUtil accepts. A
        /// second entry with no items passes. One item of the first entry can satisfy several items
        /// of the second, because matches are not used up.
        /// </summary>
        public static bool shallMergeBasketItemDiscount(DiscountResult discountResult, BasketItemDiscount basketItemDiscount1, BasketItemDiscount basketItemDiscount2)
        {
            if (basketItemDiscount1.ProductUid != basketItemDiscount2.ProductUid)
            {
                return false;
            }

            if (basketItemDiscount1.PromotionRuleUid != basketItemDiscount2.PromotionRuleUid)
            {
                return false;
            }


            IDictionary<String, IList<BasketItem>> basketItemGroup = new Dictionary<String, IList<BasketItem>>();
            foreach (BasketItem basketItem in basketItemDiscount1.BasketItems)
            {
                String matchKey = basketItem.getMatchKey();
                IList<BasketItem> existedBasketItems = null;
                if (!basketItemGroup.TryGetValue(matchKey, out existedBasketItems))
                {
                    existedBasketItems = new List<BasketItem>();
                    basketItemGroup[matchKey] = existedBasketItems;
                }
                existedBasketItems.Add(basketItem);
            }

            for(int i = basketItemDiscount2.BasketItems.Count - 1; i >= 0; i--)
            {
                BasketItem basketItem = basketItemDiscount2.BasketItems[i];
                bool merged = false;
                String matchKey = basketItem.getMatchKey();
                IList<BasketItem> existedBasketItems = null;
                if (basketItemGroup.TryGetValue(matchKey, out existedBasketItems))
                {
                    foreach (BasketItem existedBasketItem in existedBasketItems)
                    {
                        if (BasketItemUtil.shallMergeBasketItemExceptMatchKey(discountResult, existedBasketItem, basketItem))
                        {
                            merged = true;
                            break;
                        }
                    }
                }
                if (!merged)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Orders entries by ProductUid ascending.
        /// </summary>
        private class BasketItemDiscountProductUidComparator : IComparer<BasketItemDiscount>
        {
            public virtual int Compare(BasketItemDiscount l, BasketItemDiscount r)
            {
                return l.ProductUid.CompareTo(r.ProductUid);
            }
		}
	}
}
