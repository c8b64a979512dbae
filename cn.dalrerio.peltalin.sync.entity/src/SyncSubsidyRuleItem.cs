/*
 * Links a rule to a customer, a customer category and a department by uid; all five values are
 * non-nullable longs, so an unset link reads 0 rather than null.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncSubsidyRuleItem : Entity
	{
		public long ruleUserId
		{
			get;
			set;
		}

		public long ruleUid
		{
			get;
			set;
		}

		public long customerUserId
		{
			get;
			set;
		}

		public long customerCategoryUid
		{
			get;
			set;
		}

		public long departmentUid
		{
			get;
			set;
		}

		public SyncSubsidyRuleItem()
		{
		}
	}
}
