/*
 * Holds one entry of a shopping card's product selection rule. It links the rule uid to an entity
 * given by a type string and a key, and an integer include type sets how the entity is treated.
 */
using System;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class ShoppingCardProductSelectionRuleItem
    {

        private long uid = 0;

        private long productSelectionRuleUid;

        /// <summary>
        /// Free text with no check. EntityType and EntityKey together pick out the entity, and the
        /// key alone is not enough.
        /// </summary>
        private String entityType;

        private long entityKey;

        /// <summary>
        /// Plain int with no range check; the meaning of each value is left to the code that reads
        /// it.
        /// </summary>
        private int includeType;

        public virtual long Uid
        {
            get { return this.uid; }
            set { this.uid = value; }
        }
        public virtual long ProductSelectionRuleUid
        {
            get { return this.productSelectionRuleUid; }
            set { this.productSelectionRuleUid = value; }
        }
        public virtual String EntityType
        {
            get { return this.entityType; }
            set { this.entityType = value; }
        }

        public virtual long EntityKey
        {
            get { return this.entityKey; }
            set { this.entityKey = value; }
        }

        public virtual int IncludeType
        {
            get { return this.includeType; }
            set { this.includeType = value; }
        }
    }
}
