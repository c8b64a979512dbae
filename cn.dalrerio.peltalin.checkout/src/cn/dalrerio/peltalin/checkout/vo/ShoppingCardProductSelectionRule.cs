/*
 * Describes which products a shopping card may be used for, as a list of rule items. Each item
 * carries an entity type, an include type and an entity key. The Include* and Except* properties
 * filter those items into uid lists for products, categories, product tags and product brands.
 * IncludeAll decides from IsIncludeAll and the include lists whether every product is covered.
 * These derived values are computed on first read and cached in their fields.
 */
using System;
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class ShoppingCardProductSelectionRule
    {
        private long uid;

        private IList<ShoppingCardProductSelectionRuleItem> items = new List<ShoppingCardProductSelectionRuleItem>();

        /// <summary>
        /// Nullable flag read by IncludeAll; any non-null value stops the include lists from being
        /// consulted there, and only 1 yields true.
        /// </summary>
        private int? isIncludeAll;

        /// <summary>
        /// Cache for IncludeAll; null until the first read, then fixed.
        /// </summary>
        private bool? includeAll;

        /// <summary>
        /// Each list below stays null until its property is first read, then keeps the filtered
        /// keys from that moment.
        /// </summary>
        private List<Int64> includeProductUids;
        private List<Int64> exceptProductUids;

        private List<Int64> includeCategoryUids;
        private List<Int64> exceptCategoryUids;

        private List<Int64> includeTagUids;
        private List<Int64> exceptTagUids;

        private List<Int64> includeBrandUids;
        private List<Int64> exceptBrandUids;

        public virtual long Uid
        {
            get
            {
                return uid;
            }
            set
            {
                this.uid = value;
            }

        }

        /// <summary>
        /// Replacing or editing the items after a derived property has been read does not refresh
        /// the cached lists or IncludeAll.
        /// </summary>
        public virtual IList<ShoppingCardProductSelectionRuleItem> Items
        {
            get
            {
                return items;
            }
            set
            {
                this.items = value;
            }
        }

        public virtual int? IsIncludeAll
        {
            get
            {
                return isIncludeAll;
            }
            set
            {
                this.isIncludeAll = value;
            }

        }

        public bool IncludeAll
        {
            get
            {

                if (includeAll != null)
                {

                    return (Boolean)includeAll;
                }
                else
                {

                    // True when IsIncludeAll is null and all four include lists are empty, or when
                    // IsIncludeAll is 1. Except lists play no part. When IsIncludeAll is null,
                    // this reads the include lists and so fills their caches. Example:
                    // IsIncludeAll null with one product include item → false; IsIncludeAll 0 with
                    // no items → false; IsIncludeAll 1 with include items → true.
                    includeAll = !(isIncludeAll != null || IncludeProductUids.Count > 0 ||
                    IncludeCategoryUids.Count > 0 ||
                    IncludeTagUids.Count > 0 ||
                    IncludeBrandUids.Count > 0) || isIncludeAll == 1;

                    return (Boolean)includeAll;
                }
            }
        }

        public List<Int64> IncludeProductUids
        {
            get
            {
                if (includeProductUids != null)
                {
                    return includeProductUids;
                }
                else
                {
                    // Include lists pass include type 1 and except lists pass 2; the entity type
                    // string differs per property.
                    includeProductUids = getSelectItemEntityKeys("product", 1);
                    return includeProductUids;
                }
            }
        }

        public List<Int64> ExceptProductUids
        {
            get
            {
                if (exceptProductUids != null)
                {
                    return exceptProductUids;
                }
                else
                {
                    exceptProductUids = getSelectItemEntityKeys("product", 2);
                    return exceptProductUids;
                }
            }
        }


        public List<Int64> IncludeCategoryUids
        {
            get
            {
                if (includeCategoryUids != null)
                {
                    return includeCategoryUids;
                }
                else
                {
                    includeCategoryUids = getSelectItemEntityKeys("category", 1);
                    return includeCategoryUids;
                }
            }
        }

        public List<Int64> ExceptCategoryUids
        {
            get
            {
                if (exceptCategoryUids != null)
                {
                    return exceptCategoryUids;
                }
                else
                {
                    exceptCategoryUids = getSelectItemEntityKeys("category", 2);
                    return exceptCategoryUids;
                }
            }
        }

        public List<Int64> IncludeTagUids
        {
            get
            {
                if (includeTagUids != null)
                {
                    return includeTagUids;
                }
                else
                {
                    includeTagUids = getSelectItemEntityKeys("productTag", 1);
                    return includeTagUids;
                }
            }
        }

        public List<Int64> ExceptTagUids
        {
            get
            {
                if (exceptTagUids != null)
                {
                    return exceptTagUids;
                }
                else
                {
                    exceptTagUids = getSelectItemEntityKeys("productTag", 2);
                    return exceptTagUids;
                }
            }
        }

        public List<Int64> IncludeBrandUids
        {
            get
            {
                if (includeBrandUids != null)
                {
                    return includeBrandUids;
                }
                else
                {
                    includeBrandUids = getSelectItemEntityKeys("productBrand", 1);
                    return includeBrandUids;
                }
            }
        }

        public List<Int64> ExceptBrandUids
        {
            get
            {
                if (exceptBrandUids != null)
                {
                    return exceptBrandUids;
                }
                else
                {
                    exceptBrandUids = getSelectItemEntityKeys("productBrand", 2);
                    return exceptBrandUids;
                }
            }
        }


        /// <summary>
        /// Keeps items whose EntityType and IncludeType equal the arguments, compared with ==, in
        /// item order. Duplicate keys stay duplicated, and no match yields an empty list, never
        /// null, so the cached field is set after one call.
        /// </summary>
        private List<Int64> getSelectItemEntityKeys(String entityType, int includeType)
        {
            List<Int64> entityKeys = new List<Int64>();
            foreach (ShoppingCardProductSelectionRuleItem item in items)
            {
                //商品类型不相同
                if (entityType != item.EntityType)
                {
                    continue;
                }
                //包含类型不相同
                if (includeType != item.IncludeType)
                {
                    continue;
                }
                entityKeys.Add(item.EntityKey);
            }
            return entityKeys;
        }
    }
}
