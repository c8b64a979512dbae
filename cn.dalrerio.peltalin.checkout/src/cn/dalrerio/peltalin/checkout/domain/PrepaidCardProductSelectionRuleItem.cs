namespace cn.dalrerio.peltalin.checkout.domain
{
    /**
     * Hibernate mapping for database table promotion_product_selection_rule_item
     */
    public class PrepaidCardProductSelectionRuleItem
    {
        private long uid;

        private long ruleUid;

        private string entityType;

        private long entityKey;

        /**
         * 1: Include, 2: Except
         */
        private int includeType;

        
        /**
         * Getter for the primary key
         */
        public virtual long Uid
        {
            get { return uid; }
            set { uid = value; }
        }

        /**
         * The business key for 产品选择规则表
         */
        public virtual long RuleUid
        {
            get { return ruleUid; }
            set { ruleUid = value; }
        }

        /**
         * Entity type for product selection: product, category, productTag, productBrand
         */
        public virtual string EntityType
        {
            get { return entityType; }
            set { entityType = value; }
        }

        /**
         * The business key of the entity
         */
        public virtual long EntityKey
        {
            get { return entityKey; }
            set { entityKey = value; }
        }

        /**
         * 1: Include, 2: Except
         */
        public virtual int IncludeType
        {
            get { return includeType; }
            set { includeType = value; }
        }
    }
}
