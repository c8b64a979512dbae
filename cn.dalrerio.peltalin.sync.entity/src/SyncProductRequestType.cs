/*
 * Holds a request type's uid and typeName as virtual auto-properties with no logic.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProductRequestType : Entity
	{
		public virtual long uid
		{
			get;
			set;
		}

		public virtual string typeName
		{
			get;
			set;
		}

		public SyncProductRequestType()
		{
		}
	}
}
