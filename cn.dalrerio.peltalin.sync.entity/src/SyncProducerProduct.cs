/*
 * Links a producer uid to a product uid, together with its own uid and a creation time. The values
 * are stored in private fields behind non-virtual pass-through properties.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProducerProduct : Entity
	{
		private long _uid;

		private long _producerUid;

		private long _productUid;

		/// <summary>
		/// Non-nullable, so an unassigned createdDatetime reads as DateTime.MinValue and a missing
		/// time looks like a real date.
		/// </summary>
		private DateTime _createdDatetime;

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

		public long producerUid
		{
			get
			{
				return this._producerUid;
			}
			set
			{
				this._producerUid = value;
			}
		}

		public long productUid
		{
			get
			{
				return this._productUid;
			}
			set
			{
				this._productUid = value;
			}
		}

		public DateTime createdDatetime
		{
			get
			{
				return this._createdDatetime;
			}
			set
			{
				this._createdDatetime = value;
			}
		}

		public SyncProducerProduct()
		{
		}
	}
}
