/*
 * Identifies a page position within a group promotion, made of the rule's page within the group,
 * the item's page within the rule and the group promotion rule uid; isSame compares two positions.
 */
using System; 

namespace cn.dalrerio.peltalin.checkout.vo
{
	
	public class GroupPage
	{
		private string rulePageInGroup = "";
		private string itemPageInRule = "";
        private long? groupPromotionRuleUid;

		public virtual string RulePageInGroup
		{
			set
			{
				this.rulePageInGroup = value;
			}
			get
			{
				return rulePageInGroup;
			}
		}
		public virtual string ItemPageInRule
		{
			set
			{
				this.itemPageInRule = value;
			}
			get
			{
				return itemPageInRule;
			}
		}

        public virtual long? GroupPromotionRuleUid
        {
            set
            {
                groupPromotionRuleUid = value;
            }
            get
            {
                return groupPromotionRuleUid;
            }
        }

		/// <summary>
		/// Treats a null rule uid as 0, so null and 0 compare equal, and compares both page strings
		/// case-insensitively under the current culture. The pages start empty, but if either page
		/// on this instance is set to null, the Equals call on it throws.
		/// </summary>
		public virtual bool isSame(GroupPage groupPage)
		{
            if (groupPromotionRuleUid.GetValueOrDefault() != groupPage.GroupPromotionRuleUid.GetValueOrDefault())
            {
                return false;
            }
            if (!rulePageInGroup.Equals(groupPage.RulePageInGroup, StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }

            if (!itemPageInRule.Equals(groupPage.ItemPageInRule, StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }

			return true;
		}
	}

}
