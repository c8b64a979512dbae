/*
 * Holds a scene marketing rule: an owner id, a cron expression, excluded date-times and a pay
 * method code as raw strings, a coupon flag, and a list of selection items. The include and except
 * lists for products, categories and product tags are built from those items on first read by
 * getSelectItemEntityKeys and cached in fields. IncludeAll is worked out once from IsIncludeAll
 * and the three include lists, then cached too. Because nothing clears these caches, set the
 * selection items and IsIncludeAll before reading any derived property; later changes are not
 * seen.
 */
using System;
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class SceneMarketingRule
    {
        private IList<SceneMarketingProductSelectionRuleItem> sceneMarketingProductSelectionRuleItems = new List<SceneMarketingProductSelectionRuleItem>();

        private long uid;

        private int userId;

        /// <summary>
        /// Stored as raw text; nothing here parses or checks the cron expression or the excluded
        /// date-times.
        /// </summary>
        private string cronExpression;

        private string excludeDateTime;

        /// <summary>
        /// isIncludeAll is the stored int setting; includeAll below is a separate cache for the
        /// derived bool and starts null.
        /// </summary>
        private int? isIncludeAll;

        private int? couponNotAllow;

        private string payMethodCode;

        private bool? includeAll;

        private List<long> includeProductUids;

        private List<long> exceptProductUids;

        private List<long> includeCategoryUids;

        private List<long> exceptCategoryUids;

        private List<long> includeTagUids;

        private List<long> exceptTagUids;

        public virtual long Uid { get { return uid; } set { uid = value; } }

        public virtual int UserId { get { return userId; } set { userId = value; } }

        public virtual string CronExpression { get { return cronExpression; } set { cronExpression = value; } }

        public virtual string ExcludeDateTime { get { return excludeDateTime; } set { excludeDateTime = value; } }

        public virtual IList<SceneMarketingProductSelectionRuleItem> SceneMarketingProductSelectionRuleItems { get { return sceneMarketingProductSelectionRuleItems; } set { sceneMarketingProductSelectionRuleItems = value; } }

        public virtual int? IsIncludeAll { get { return isIncludeAll; } set { isIncludeAll = value; } }

        public virtual int? CouponNotAllow { get { return couponNotAllow; } set { couponNotAllow = value; } }

        public virtual string PayMethodCode { get { return payMethodCode; } set { payMethodCode = value; } }

        /// <summary>
        /// Has no setter and is not virtual, unlike the stored properties, so its value comes only
        /// from the rule below.
        /// </summary>
        public bool IncludeAll
        {
            get
            {
                if (includeAll != null)
                {
                    return (bool)includeAll;
                }
                else
                {
                    // With IsIncludeAll null and no include items, the result is true. With
                    // IsIncludeAll null but any include item, null == 1 is false, so the result is
                    // false. With IsIncludeAll set, 1 gives true and any other value false. Except
                    // lists play no part. Because || stops early, a later include list is built
                    // only when the earlier ones are empty.
                    includeAll = isIncludeAll != null || IncludeProductUids.Count > 0 || IncludeCategoryUids.Count > 0 || IncludeTagUids.Count > 0 ? isIncludeAll == 1 : true;
                    return (bool)includeAll;
                }
            }
        }

        /// <summary>
        /// The first read builds the list and keeps it in the field. Later reads return that same
        /// list object, so changes a caller makes to it show in every later read.
        /// </summary>
        public List<long> IncludeProductUids
        {
            get
            {
                if (includeProductUids != null)
                {
                    return includeProductUids;
                }
                else
                {
                    // 1 marks included items; the except properties below ask for 2.
                    includeProductUids = getSelectItemEntityKeys("product", 1);
                    return includeProductUids;
                }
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
                else
                {
                    exceptProductUids = getSelectItemEntityKeys("product", 2);
                    return exceptProductUids;
                }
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
                else
                {
                    includeCategoryUids = getSelectItemEntityKeys("category", 1);
                    return includeCategoryUids;
                }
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
                else
                {
                    exceptCategoryUids = getSelectItemEntityKeys("category", 2);
                    return exceptCategoryUids;
                }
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
                else
                {
                    // Product tags are matched by the entity type "productTag", not "tag".
                    includeTagUids = getSelectItemEntityKeys("productTag", 1);
                    return includeTagUids;
                }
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
                else
                {
                    exceptTagUids = getSelectItemEntityKeys("productTag", 2);
                    return exceptTagUids;
                }
            }
        }

        /// <summary>
        /// Keeps the EntityKey of every item whose EntityType equals entityType exactly and whose
        /// IncludeType equals includeType, in list order with duplicates kept. An item with a null
        /// EntityType just fails the match. A null item list makes the foreach throw
        /// NullReferenceException.
        /// </summary>
        private List<long> getSelectItemEntityKeys(string entityType, int includeType)
        {
            List<long> entityKeys = new List<long>();
            foreach (SceneMarketingProductSelectionRuleItem item in this.sceneMarketingProductSelectionRuleItems)
            {
                // entityType is always one of the fixed strings passed by the properties above, so
                // calling Equals on it cannot hit null.
                if (!entityType.Equals(item.EntityType))
                {
                    continue;
                }

                if (!(includeType == item.IncludeType))
                {
                    continue;
                }
                entityKeys.Add(item.EntityKey);
            }

            return entityKeys;
        }

    }
}
