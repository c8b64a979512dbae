/*
 * Holds one entry of a product selection rule. The entry points back to its rule through
 * PromotionProductSelectionRuleUid and names one entity by a type string together with a key. An
 * include type and an optional group qualify the entry. It carries no logic; it only stores these
 * values.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PromotionProductSelectionRuleItem
    {
        private long uid;

        private long promotionProductSelectionRuleUid;

        /// <summary>
        /// EntityType and EntityKey are read together. The key alone does not say which kind of
        /// entity is meant.
        /// </summary>
        private string entityType;

        private long entityKey;

        private int includeType;

        /// <summary>
        /// Nullable, so an entry may belong to no group.
        /// </summary>
        private int? group;

        public virtual long Uid
        {
            get
            {
                return uid;
            }
            set { uid = value; }
        }

        public virtual long PromotionProductSelectionRuleUid
        {
            get
            {
                return promotionProductSelectionRuleUid;
            }
            set { promotionProductSelectionRuleUid = value; }
        }

        public virtual string EntityType
        {
            get
            {
                return entityType;
            }
            set { entityType = value; }
        }

        public virtual long EntityKey
        {
            get
            {
                return entityKey;
            }
            set { entityKey = value; }
        }

        public virtual int IncludeType
        {
            get
            {
                return includeType;
            }
            set { includeType = value; }
        }

        public virtual int? Group
        {
            get
            {
                return group;
            }
            set { group = value; }
        }
    }
}
