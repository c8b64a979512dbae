/*
 * Holds a color or size base record entirely in public auto-properties; each numeric one starts at
 * 0 and each string at null.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProductColorSizeBase : Entity
	{
		public long id
		{
			get;
			set;
		}

		public long userId
		{
			get;
			set;
		}

		public int type
		{
			get;
			set;
		}

		public string name
		{
			get;
			set;
		}

		public string number
		{
			get;
			set;
		}

		public string pinyin
		{
			get;
			set;
		}

		public SyncProductColorSizeBase()
		{
		}
	}
}
