/*
 * Holds one ticket tag group record as virtual properties over private fields, with no logic
 * beyond storing and returning each value.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	/// <summary>
	/// Ticket tag group; isRequired is a short flag, not a bool.
	/// </summary>
	public class SyncUserTicketTagGroup : Entity
	{
		/// <summary>
		/// Non-nullable, so a group not yet given a uid reads as zero.
		/// </summary>
		private long _uid;

		private string _name;

		/// <summary>
		/// Nullable sort order.
		/// </summary>
		private int? _orderIndex;

		/// <summary>
		/// Non-nullable short, so an unset group type reads as zero rather than null.
		/// </summary>
		private short _groupType;

		/// <summary>
		/// Reads as zero when unset, unlike the nullable orderIndex.
		/// </summary>
		private short _isRequired;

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

		public virtual string name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}

		public virtual int? orderIndex
		{
			get
			{
				return this._orderIndex;
			}
			set
			{
				this._orderIndex = value;
			}
		}

		public virtual short groupType
		{
			get
			{
				return this._groupType;
			}
			set
			{
				this._groupType = value;
			}
		}

		public virtual short isRequired
		{
			get
			{
				return this._isRequired;
			}
			set
			{
				this._isRequired = value;
			}
		}

		public SyncUserTicketTagGroup()
		{
		}
	}
}
