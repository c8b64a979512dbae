/*
 * Holds one product selection entry of a rule, which pairs an entityType string with an entityKey
 * and an includeType. Each value sits in a private field behind a virtual pass-through property.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncSceneMarketingProductSelectionRuleItem : Entity
	{
		private long _uid;

		private long _ruleUserId;

		private long _ruleUid;

		/// <summary>
		/// _entityType is not validated, so any string can be paired with _entityKey, and this
		/// class does not check what the key refers to.
		/// </summary>
		private string _entityType;

		private long _entityKey;

		/// <summary>
		/// _includeType is a plain int with no allowed values enforced here, and a new instance
		/// reports 0.
		/// </summary>
		private int _includeType;

		public virtual long uid
		{
			get
			{
				return this._uid;
			}
			set
			{
				this._uid = value;
			}
		}

		public virtual long ruleUserId
		{
			get
			{
				return this._ruleUserId;
			}
			set
			{
				this._ruleUserId = value;
			}
		}

		public virtual long ruleUid
		{
			get
			{
				return this._ruleUid;
			}
			set
			{
				this._ruleUid = value;
			}
		}

		public virtual string entityType
		{
			get
			{
				return this._entityType;
			}
			set
			{
				this._entityType = value;
			}
		}

		public virtual long entityKey
		{
			get
			{
				return this._entityKey;
			}
			set
			{
				this._entityKey = value;
			}
		}

		public virtual int includeType
		{
			get
			{
				return this._includeType;
			}
			set
			{
				this._includeType = value;
			}
		}

		public SyncSceneMarketingProductSelectionRuleItem()
		{
		}
	}
}
