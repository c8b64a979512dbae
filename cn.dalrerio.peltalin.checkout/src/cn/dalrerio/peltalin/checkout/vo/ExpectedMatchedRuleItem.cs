/*
 * Pairs an ExpectedMatchingRuleItem with an optional expected count. It is marked Serializable.
 */
using System;

namespace cn.dalrerio.peltalin.checkout.vo
{
    [Serializable]
    public class ExpectedMatchedRuleItem
    {

        private ExpectedMatchingRuleItem expectedRuleItem;

        private Int32? expectedCount;

        /// <summary>
        /// Stores both arguments as they are. Neither the item nor the count is checked for null.
        /// </summary>
        public ExpectedMatchedRuleItem(ExpectedMatchingRuleItem expectedRuleItem, Int32? expectedCount)
        {
            this.expectedRuleItem = expectedRuleItem;
            this.expectedCount = expectedCount;
        }

        public ExpectedMatchingRuleItem ExpectedRuleItem
        {
            get { return this.expectedRuleItem; }
            set { this.expectedRuleItem = value; }
        }
        public virtual Int32? ExpectedCount
        {
            get { return this.expectedCount; }
            set { this.expectedCount = value; }
        }
    }
}
