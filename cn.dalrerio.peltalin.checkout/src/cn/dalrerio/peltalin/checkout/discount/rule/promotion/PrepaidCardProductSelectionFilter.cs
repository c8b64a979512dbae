/*
 * Narrows a basket to the items that a prepaid card rule lets the card pay for. filter copies the
 * input list and drops each item that retainBasketItem rejects. retainBasketItem applies the
 * rule's exclusion lists before its inclusion lists, so an exclusion always overrides an
 * inclusion. Both checks compare the item's product uid, category uid, and each of its tag and
 * brand uids against the rule's matching lists.
 */
using System;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.vo;
using System.Collections.Generic;



namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion
{

    public class PrepaidCardProductSelectionFilter
    {
        public static IList<BasketItem> filter(IList<BasketItem> basketItems, PrepaidCardRule rule)
        {

            // Works on a copy, so the caller's list is left unchanged. An empty input yields an
            // empty list.
            List<BasketItem> filteredBasketItems = new List<BasketItem>(basketItems);
            // Walks from the end so that RemoveAt(i) only shifts items that have already been
            // visited.
            for (int i = filteredBasketItems.Count - 1; i >= 0; i--)
            {
                BasketItem basketItem = filteredBasketItems[i];

                //要使用的商品不符合需要进行剔除
                if (!retainBasketItem(basketItem, rule))
                {
                    filteredBasketItems.RemoveAt(i);
                }
            }

            return filteredBasketItems;
        }

        /// <summary>
        /// Example: an item whose product uid is in IncludeProductUids but which carries a tag in
        /// ExceptTagUids is dropped, because the exclusion test runs first.
        /// </summary>
        private static Boolean retainBasketItem(BasketItem basketItem, PrepaidCardRule rule)
        {

            //排除该商品应用
            if (exceptBasketItem(basketItem, rule))
            {
                return false;
            }

            if (!includeBasketItem(basketItem, rule))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// IncludeAll accepts every item that was not already excluded. Otherwise an item qualifies
        /// on the first match among its product, its category, any of its tags or any of its
        /// brands.
        /// </summary>
        private static Boolean includeBasketItem(BasketItem basketItem, PrepaidCardRule rule)
        {

            //可购为全部商品
            if (rule.IncludeAll)
            {
                return true;
            }

            if (rule.IncludeProductUids.Contains(basketItem.ProductUid))
            {
                return true;
            }

            if (rule.IncludeCategoryUids.Contains(basketItem.CategoryUid))
            {
                return true;
            }


            for (int i = basketItem.ProductTagUids.Count - 1; i >= 0; i--)
            {

                if (rule.IncludeTagUids.Contains(basketItem.ProductTagUids[i].Value))
                {
                    return true;
                }
            }

            for (int i = basketItem.ProductBrandUids.Count - 1; i >= 0; i--)
            {

                if (rule.IncludeBrandUids.Contains(basketItem.ProductBrandUids[i].Value))
                {
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// A single hit in any of the four exclusion lists is enough to drop the item.
        /// </summary>
        private static Boolean exceptBasketItem(BasketItem basketItem, PrepaidCardRule rule)
        {
            if (rule.ExceptProductUids.Contains(basketItem.ProductUid))
            {
                return true;
            }

            if (rule.ExceptCategoryUids.Contains(basketItem.CategoryUid))
            {
                return true;
            }


            for (int i = basketItem.ProductTagUids.Count - 1; i >= 0; i--)
            {

                if (rule.ExceptTagUids.Contains(basketItem.ProductTagUids[i].Value))
                {
                    return true;
                }
            }

            for (int i = basketItem.ProductBrandUids.Count - 1; i >= 0; i--)
            {
                if (rule.ExceptBrandUids.Contains(basketItem.ProductBrandUids[i].Value))
                {
                    return true;
                }
            }


            return false;
        }
    }
}
