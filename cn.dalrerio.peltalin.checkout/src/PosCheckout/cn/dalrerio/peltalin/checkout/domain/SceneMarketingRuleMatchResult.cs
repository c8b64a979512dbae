/*
 * Carries the result of matching scene marketing rules as a list of items, empty at start, where
 * each item pairs one rule with the basket items it matched.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.vo;

namespace PosCheckout.cn.dalrerio.peltalin.checkout.domain
{
	public class SceneMarketingRuleMatchResult
	{
        private IList<SceneMarketingRuleMatchResultItem> items = new List<SceneMarketingRuleMatchResultItem>();

        public virtual IList<SceneMarketingRuleMatchResultItem> Items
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

        public class SceneMarketingRuleMatchResultItem
        {
            /// <summary>
            /// Internal rather than private, so code in the same assembly can set these fields
            /// directly and skip the virtual properties; neither field is initialised, so
            /// BasketItems is null until it is assigned.
            /// </summary>
            internal SceneMarketingRule sceneMarketingRule;

            internal IList<BasketItem> basketItems;

            public virtual SceneMarketingRule SceneMarketingRule
            {
                get
                {
                    return sceneMarketingRule;
                }

                set
                {
                    this.sceneMarketingRule = value;
                }
            }

            public virtual IList<BasketItem> BasketItems
            {
                get
                {
                    return basketItems;
                }

                set
                {
                    this.basketItems = value;
                }
            }
        }
    }
}
