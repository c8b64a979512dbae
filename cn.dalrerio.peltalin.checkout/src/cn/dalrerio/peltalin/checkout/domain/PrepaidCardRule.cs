/*
 * Builds product-selection filters for a prepaid card rule from its selection items. Each Include
 * or Except list is built on its first read by scanning Items for one entity type string and one
 * include type (1 include, 2 except), then cached in its field. IncludeAll reads the four include
 * lists and caches whether all of them are empty. Every cache is filled once and never reset, so
 * Items must hold its final contents before any of these getters is read.
 */
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PrepaidCardRule
    {
        private long uid;

        private string name;

        /// <summary>
        /// Starts empty rather than null, so the getters work on a fresh rule; assigning null
        /// through Items makes every list getter throw NullReferenceException on its first read.
        /// </summary>
        private List<PrepaidCardProductSelectionRuleItem> items = new List<PrepaidCardProductSelectionRuleItem>();

        private bool? includeAll;

        /// <summary>
        /// These eight fields start null, which marks them as not yet computed; an empty list is a
        /// computed result meaning no item matched.
        /// </summary>
        private List<long> includeProductUids;

        private List<long> exceptProductUids;

        private List<long> includeCategoryUids;

        private List<long> exceptCategoryUids;

        private List<long> includeTagUids;

        private List<long> exceptTagUids;

        private List<long> includeBrandUids;

        private List<long> exceptBrandUids;
        
        public virtual long Uid
        {
            get { return uid; }
            set { uid = value; }
        }

        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        public virtual List<PrepaidCardProductSelectionRuleItem> Items
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// Only include items count, so a rule whose items are all Except entries still reports
        /// true. Example: a single item with entity type product, key 5 and include type 2 gives
        /// IncludeAll true and ExceptProductUids [5].
        /// </summary>
        public bool IncludeAll
        {
            get
            {
                if (includeAll != null)
                {
                    return includeAll.Value;
                }
                // Reading the four include getters here also fills their caches as a side effect.
                includeAll = IncludeProductUids.Count <= 0 && IncludeCategoryUids.Count <= 0 
                    && IncludeTagUids.Count <= 0 && IncludeBrandUids.Count <= 0;
                return includeAll.Value;
            }
        }
        public List<long> IncludeProductUids
        {
            get
            {
                if (includeProductUids != null)
                {
                    return includeProductUids;
                }
                includeProductUids = getSelectItemEntityKeys("product", 1);
                return includeProductUids;
            }
        }

        public List<long> ExceptProductUids
        {
            get
            {
                if (exceptProductUids != null)
                {
                    return exceptProductUids;
                }
                exceptProductUids = getSelectItemEntityKeys("product", 2);
                return exceptProductUids;
            }
        }

        public List<long> IncludeCategoryUids
        {
            get
            {
                if (includeCategoryUids != null)
                {
                    return includeCategoryUids;
                }
                includeCategoryUids = getSelectItemEntityKeys("category", 1);
                return includeCategoryUids;
            }
        }

        public List<long> ExceptCategoryUids
        {
            get
            {
                if (exceptCategoryUids != null)
                {
                    return exceptCategoryUids;
                }
                exceptCategoryUids = getSelectItemEntityKeys("category", 2);
                return exceptCategoryUids;
            }
        }

        public List<long> IncludeTagUids
        {
            get
            {
                if (includeTagUids != null)
                {
                    return includeTagUids;
                }
                includeTagUids = getSelectItemEntityKeys("productTag", 1);
                return includeTagUids;
            }
        }

        public List<long> ExceptTagUids
        {
            get
            {
                if (exceptTagUids != null)
                {
                    return exceptTagUids;
                }
                exceptTagUids = getSelectItemEntityKeys("productTag", 2);
                return exceptTagUids;
            }
        }

        public List<long> IncludeBrandUids
        {
            get
            {
                if (includeBrandUids != null)
                {
                    return includeBrandUids;
                }
                includeBrandUids = getSelectItemEntityKeys("productBrand", 1);
                return includeBrandUids;
            }
        }

        public List<long> ExceptBrandUids
        {
            get
            {
                if (exceptBrandUids != null)
                {
                    return exceptBrandUids;
                }
                exceptBrandUids = getSelectItemEntityKeys("productBrand", 2);
                return exceptBrandUids;
            }
        }

        /**
         * 获取筛选器匹配的entityType类型、includeType类型，匹配到的selectItem的entityKeys
         * 
         * @param entityType 筛选器的类型
         * @param includeType 筛选器中选择包括还是取消
         * 
         * @return 匹配到的selectItem的entityKeys
         */
        private List<long> getSelectItemEntityKeys(string entityType, int includeType)
        {
            // Returns a new list on each call, keeping item order and duplicates; an empty items
            // list gives an empty list, not null.
            List<long> entityKeys = new List<long>();
            foreach (PrepaidCardProductSelectionRuleItem item in items)
            {
                // string.Equals here is ordinal and case-sensitive, so productTag and producttag
                // differ; an item with a null EntityType never matches.
                if (!entityType.Equals(item.EntityType))
                {
                    continue;
                }

                // Any other IncludeType, such as 0 or 3, skips the item, so such items appear in
                // no list at all.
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
