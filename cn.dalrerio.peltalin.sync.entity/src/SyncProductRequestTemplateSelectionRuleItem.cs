/*
 * Holds one selection rule entry for a template as public auto-properties; entityType is a free
 * string and entityKey a long, paired by value with no checks.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProductRequestTemplateSelectionRuleItem : Entity
	{
		public long userId
		{
			get;
			set;
		}

		public long productrequesttemplateUid
		{
			get;
			set;
		}

		public string entityType
		{
			get;
			set;
		}

		public long entityKey
		{
			get;
			set;
		}

		public SyncProductRequestTemplateSelectionRuleItem()
		{
		}
	}
}
