/*
 * Holds one reward entry of a rule: a gift type, an optional gift reference and a gift quantity.
 * Each value sits in a private field behind a virtual pass-through property.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncSceneMarketingRewardRule : Entity
	{
		private long _uid;

		private long _ruleUserId;

		private long _ruleUid;

		private short _giftType;

		/// <summary>
		/// _giftUserId and _giftUid are nullable and independent of _giftType, and this class does
		/// not require a gift reference for any type.
		/// </summary>
		private long? _giftUserId;

		private long? _giftUid;

		/// <summary>
		/// Non-nullable decimal, so an unset quantity reads 0, and negative values are stored as
		/// given.
		/// </summary>
		private decimal _giftQuantity;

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

		public virtual short giftType
		{
			get
			{
				return this._giftType;
			}
			set
			{
				this._giftType = value;
			}
		}

		public virtual long? giftUserId
		{
			get
			{
				return this._giftUserId;
			}
			set
			{
				this._giftUserId = value;
			}
		}

		public virtual long? giftUid
		{
			get
			{
				return this._giftUid;
			}
			set
			{
				this._giftUid = value;
			}
		}

		public virtual decimal giftQuantity
		{
			get
			{
				return this._giftQuantity;
			}
			set
			{
				this._giftQuantity = value;
			}
		}

		public SyncSceneMarketingRewardRule()
		{
		}
	}
}
