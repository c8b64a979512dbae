/*
 * Turns a promotion's selection items into cached product, category and tag Include and Except
 * lists, and decides whether the promotion covers all products. Each list is built on its first
 * read by filtering Items on an entity type string and an include type (1 or 2), then kept;
 * IncludeAll is cached the same way. A stored IsIncludeAll value takes precedence over the derived
 * one. Items must be final before the first getter call, because nothing resets the caches.
 */
using System.Collections.Generic;
using System.Linq;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PromotionProductSelectionRule
    {
        private long uid;

        private IList<PromotionProductSelectionRuleItem> items = new List<PromotionProductSelectionRuleItem>();

        /// <summary>
        /// Stored flag that overrides the derived result in IncludeAll: 1 forces true, null lets
        /// the include lists decide, and any other value forces false.
        /// </summary>
        private int? isIncludeAll;

        private bool? includeAll = null;

        /// <summary>
        /// Kept only as a flag; it has no effect on the filters or on IncludeAll in this class.
        /// </summary>
        private bool isHistory = false;

        private List<long> includeProductUids;

        private List<long> exceptProductUids;

        private List<long> includeCategoryUids;

        private List<long> exceptCategoryUids;

        private List<long> includeTagUids;

        private List<long> exceptTagUids;

        public bool IsHistory
        {
            get { return isHistory; }
            set { isHistory = value; }
        }

        public virtual long Uid
        {
            get { return uid; }
            set { uid = value; }
        }

        public virtual IList<PromotionProductSelectionRuleItem> Items
        {
            get { return items; }
            set { items = value; }
        }

        public virtual int? IsIncludeAll
        {
            get { return isIncludeAll; }
            set { isIncludeAll = value; }
        }

        public bool IncludeAll
        {
            get
            {
                if (includeAll != null)
                {
                    return includeAll.Value;
                }
                // Example: IsIncludeAll null with one include category item gives false;
                // IsIncludeAll 0 with no items also gives false; IsIncludeAll 1 gives true even
                // with include items. A non-null IsIncludeAll short-circuits the && so the include
                // lists are not built here.
                includeAll = (isIncludeAll == null && IncludeProductUids.Count == 0 && IncludeCategoryUids.Count == 0 && IncludeTagUids.Count == 0)
                    || isIncludeAll == 1;
                return includeAll.Value;
            }
        }

        ///**
        // * 仅适用于标签组的搜索
        // * @return
        // */
        public bool IncludeTagGroup
        {
            get
            {
                // Recomputed on each read rather than cached; true when any item with include type
                // 1 has a Group value, whatever its entity type, and false for an empty items
                // list.
                return items.Where(it => it.IncludeType == 1 && it.Group.HasValue).Count() > 0;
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
            // Produces a fresh list per call, in item order with duplicates kept; a null Items
            // list throws NullReferenceException in the foreach.
            List<long> entityKeys = new List<long>();
            foreach (PromotionProductSelectionRuleItem item in items)
            {
                // Ordinal, case-sensitive match; items whose EntityType is null or cased
                // differently are skipped.
                if (!entityType.Equals(item.EntityType))
                {
                    continue;
                }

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
