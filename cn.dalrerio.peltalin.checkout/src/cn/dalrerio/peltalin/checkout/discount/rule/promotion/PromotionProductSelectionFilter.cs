/*
 * Narrows basket items to those a product-selection rule covers. filter copies the input list and
 * drops each item that retainBasketItem rejects. An exclusion by product, category or any tag
 * always wins over an inclusion. Inclusion works by include-all, product, category or tags, where
 * tags must all match in tag-group mode and any one is enough otherwise.
 */
namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion
{
    using System.Collections.Generic;

    using cn.dalrerio.peltalin.checkout.domain;
    using cn.dalrerio.peltalin.checkout.vo;

    public class PromotionProductSelectionFilter
    {
        public static IList<BasketItem> filter(IList<BasketItem> basketItems, PromotionProductSelectionRule rule)
        {
            // A rule that is neither history nor has a positive uid selects nothing, so an empty
            // list is returned.
            if (!rule.IsHistory && !(rule.Uid > 0))
            {
                return new List<BasketItem>();
            }
            // Working on a copy leaves the caller's list as it was.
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

        private static bool retainBasketItem(BasketItem basketItem, PromotionProductSelectionRule rule)
        {
            // Exclusion is checked first, so an item that is both excluded and included is
            // dropped.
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

        private static bool includeBasketItem(BasketItem basketItem, PromotionProductSelectionRule rule)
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

            if (rule.IncludeTagGroup)
            {
                // Tag-group mode needs a non-empty tag list and every listed tag on the item; the
                // count test is a quick reject. Example: rule tags [A, B] and item tags [A, C]
                // fail here, since B is missing.
                if (rule.IncludeTagUids.Count > 0 && basketItem.ProductTagUids.Count >= rule.IncludeTagUids.Count)
                {
                    bool success = true;
                    for (int i = rule.IncludeTagUids.Count - 1; i >= 0; i--)
                    {
                        if (!basketItem.ProductTagUids.Contains(rule.IncludeTagUids[i]))
                        {
                            success = false;
                            break;
                        }
                    }
                    if (success)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // Outside group mode one shared tag is enough, so the same [A, B] and [A, C] pair
                // passes via A.
                for (int i = basketItem.ProductTagUids.Count - 1; i >= 0; i--)
                {
                    if (rule.IncludeTagUids.Contains(basketItem.ProductTagUids[i].Value))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static bool exceptBasketItem(BasketItem basketItem, cn.dalrerio.peltalin.checkout.domain.PromotionProductSelectionRule rule)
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
