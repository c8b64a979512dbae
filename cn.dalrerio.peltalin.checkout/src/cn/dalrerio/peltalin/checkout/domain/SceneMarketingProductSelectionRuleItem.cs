/*
 * One entry of a product selection rule. EntityType names the kind of entity, EntityKey gives that
 * entity's uid, and IncludeType says whether it is included or excluded. SceneMarketingRule
 * matches EntityType against "product", "category" and "productTag", and IncludeType against 1 for
 * include and 2 for exclude.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class SceneMarketingProductSelectionRuleItem
    {
        private long uid;

        private long promotionProductSelectionRuleUid;

        private string entityType;

        private long entityKey;

        private int includeType;

        public virtual long Uid
        {
            get
            {
                return uid;
            }

            set
            {
                uid = value;
            }
        }

        public virtual long PromotionProductSelectionRuleUid
        {
            get
            {
                return promotionProductSelectionRuleUid;
            }

            set
            {
                promotionProductSelectionRuleUid = value;
            }
        }

        /// <summary>
        /// Compared by exact, case-sensitive string equality in SceneMarketingRule, so a
        /// differently cased value matches no list.
        /// </summary>
        public virtual string EntityType
        {
            get
            {
                return entityType;
            }

            set
            {
                entityType = value;
            }
        }

        public virtual long EntityKey
        {
            get
            {
                return entityKey;
            }

            set
            {
                entityKey = value;
            }
        }

        /// <summary>
        /// SceneMarketingRule reads only 1 and 2; an item with any other value lands in neither its
        /// include nor its except lists.
        /// </summary>
        public virtual int IncludeType
        {
            get
            {
                return includeType;
            }

            set
            {
                includeType = value;
            }
        }

    }
}
