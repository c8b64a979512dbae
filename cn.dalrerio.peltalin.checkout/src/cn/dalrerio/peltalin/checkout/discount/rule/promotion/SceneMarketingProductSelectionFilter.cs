/*
 * Narrows basket items to those a scene-marketing rule covers. filter copies the input list and
 * drops each item that retainBasketItem rejects. An exclusion by product, category or any tag
 * outweighs an inclusion. Inclusion works by include-all, product, category or any one shared tag.
 * Unlike the promotion filter, this one has no rule-validity guard and no all-tags mode.
 */
namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion
{
    using System.Collections.Generic;

    using cn.dalrerio.peltalin.checkout.domain;
    using cn.dalrerio.peltalin.checkout.vo;

    public class SceneMarketingProductSelectionFilter
    {
        public static IList<BasketItem> filter(IList<BasketItem> basketItems, SceneMarketingRule rule)
        {
            // The copy leaves the caller's list unchanged while items are removed from the result.
            List<BasketItem> result = new List<BasketItem>(basketItems);
            for (int i = result.Count - 1; i >= 0; i--)
            {
                BasketItem basketItem = result[i];
                if (!retainBasketItem(basketItem, rule))
                {
                    result.RemoveAt(i);
                }
            }

            return result;
        }

        private static bool retainBasketItem(BasketItem basketItem, SceneMarketingRule rule)
        {
            // Exclusion is tested before inclusion, so an item matching both is dropped.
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

        private static bool includeBasketItem(BasketItem basketItem, SceneMarketingRule rule)
        {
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

            // One tag shared with IncludeTagUids is enough to include the item.
            for (int i = basketItem.ProductTagUids.Count - 1; i >= 0; i--)
            {
                if (rule.IncludeTagUids.Contains(basketItem.ProductTagUids[i].Value))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool exceptBasketItem(BasketItem basketItem, SceneMarketingRule rule)
        {
            if (rule.ExceptProductUids.Contains(basketItem.ProductUid))
            {
                return true;
            }

            if (rule.ExceptCategoryUids.Contains(basketItem.CategoryUid))
            {
                return true;
            }

            // Any single tag listed in ExceptTagUids excludes the item.
            for (int i = basketItem.ProductTagUids.Count - 1; i >= 0; i--)
            {
                if (rule.ExceptTagUids.Contains(basketItem.ProductTagUids[i].Value))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
