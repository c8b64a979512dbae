/*
 * Links a producer to a produce step by holding both uids plus a creation time in private fields.
 * The properties are not virtual and pass values straight through.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProducerProduceStep : Entity
	{
		private long _uid;

		/// <summary>
		/// No check ties producerUid or produceStepUid to existing records, and both start at 0 on
		/// a new instance.
		/// </summary>
		private long _producerUid;

		private long _produceStepUid;

		/// <summary>
		/// Reads DateTime.MinValue until set, because the field is not nullable.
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

		public long produceStepUid
		{
			get
			{
				return this._produceStepUid;
			}
			set
			{
				this._produceStepUid = value;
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

		public SyncProducerProduceStep()
		{
		}
	}
}
