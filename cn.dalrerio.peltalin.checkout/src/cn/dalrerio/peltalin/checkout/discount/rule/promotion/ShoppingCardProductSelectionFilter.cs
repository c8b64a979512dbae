/*
 * Narrows a basket to the items that a shopping card product selection rule covers. A rule with a
 * uid of zero or below yields an empty list. Otherwise filter copies the input and removes each
 * item that retainBasketItem rejects. retainBasketItem checks the exclusion lists first and the
 * inclusion lists second, so an exclusion always wins. Each check compares the item's product,
 * category, tag and brand uids with the rule's lists.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.vo;


namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion
{

    public class ShoppingCardProductSelectionFilter
    {
        public static IList<BasketItem> filter(IList<BasketItem> basketItems, ShoppingCardProductSelectionRule rule)
        {

            // A non-positive uid selects no item at all, whatever IncludeAll says.
            if (rule.Uid <= 0)
            {

                return new List<BasketItem>();
            }

            // Copies the input so the caller's list stays intact. Iterating from the end keeps
            // RemoveAt from skipping items.
            List<BasketItem> filteredBasketItems = new List<BasketItem>(basketItems);
            for (Int32 i = filteredBasketItems.Count - 1; i >= 0; i--)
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

        private static Boolean retainBasketItem(BasketItem basketItem, ShoppingCardProductSelectionRule rule)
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
        /// IncludeAll accepts every item that passed the exclusion check. Otherwise the first match
        /// on product, category, any tag or any brand accepts the item. Example: an item with
        /// category uid 3 and no matching product, tag or brand is kept when IncludeCategoryUids
        /// contains 3.
        /// </summary>
        private static Boolean includeBasketItem(BasketItem basketItem, ShoppingCardProductSelectionRule rule)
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



            for (Int32 i = basketItem.ProductTagUids.Count - 1; i >= 0; i--)
            {

                if (rule.IncludeTagUids.Contains(basketItem.ProductTagUids[i].Value))
                {

                    return true;
                }
            }

            for (Int32 i = basketItem.ProductBrandUids.Count - 1; i >= 0; i--)
            {

                if (rule.IncludeBrandUids.Contains(basketItem.ProductBrandUids[i].Value))
                {

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A single match in any exclusion list drops the item, even when an inclusion list also
        /// names it.
        /// </summary>
        private static Boolean exceptBasketItem(BasketItem basketItem, ShoppingCardProductSelectionRule rule)
        {
            if (rule.ExceptProductUids.Contains(basketItem.ProductUid))
            {

                return true;
            }

            if (rule.ExceptCategoryUids.Contains(basketItem.CategoryUid))
            {

                return true;
            }



            for (Int32 i = basketItem.ProductTagUids.Count- 1; i >= 0; i--)
            {
                if (rule.ExceptTagUids.Contains(basketItem.ProductTagUids[i].Value))
                {
                    return true;
                }
            }

            for (Int32 i = basketItem.ProductBrandUids.Count - 1; i >= 0; i--)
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
