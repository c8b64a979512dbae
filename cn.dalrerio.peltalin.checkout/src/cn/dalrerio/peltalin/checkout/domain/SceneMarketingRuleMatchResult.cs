/*
 * Holds the result of matching scene marketing rules. The Items list starts empty, and each item
 * pairs one SceneMarketingRule with the basket items it matched.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class SceneMarketingRuleMatchResult
    {
        public virtual IList<SceneMarketingRuleMatchResultItem> Items
        {
            get
            {
                return items;
            }
            set { items = value; }
        }

        private IList<SceneMarketingRuleMatchResultItem> items = new List<SceneMarketingRuleMatchResultItem>();

        public class SceneMarketingRuleMatchResultItem
        {
            /// <summary>
            /// These fields are internal, so code in the same assembly can set them without going
            /// through the properties.
            /// </summary>
            internal SceneMarketingRule sceneMarketingRule;

            /// <summary>
            /// Null until assigned, so code that reads BasketItems needs a null check.
            /// </summary>
            internal IList<BasketItem> basketItems;

            public virtual SceneMarketingRule SceneMarketingRule
            {
                get
                {
                    return sceneMarketingRule;
                }
                set { sceneMarketingRule = value; }
            }

            public virtual IList<BasketItem> BasketItems
            {
                get
                {
                    return basketItems;
                }
                set { basketItems = value; }
            }
        }
    }
}
