/*
 * Holds a produce step's uid, name and role in public fields, and each property simply forwards to
 * one of them.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProduceStep : Entity
	{
		/// <summary>
		/// Because these fields are public, code can change them directly, and the matching
		/// property then returns the new value.
		/// </summary>
		public long _uid;

		public string _name;

		public short _role;

		public long uid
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

		public string name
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

		public short role
		{
			get
			{
				return this._role;
			}
			set
			{
				this._role = value;
			}
		}

		public SyncProduceStep()
		{
		}
	}
}
