/*
 * Holds one item of a request template, linked by templateUid and productUid, in public
 * auto-properties with no logic. The unit uid, quantity type and advised quantity are nullable and
 * start as null, while the ids read 0 and the dates read DateTime.MinValue until set.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProductRequestTemplateItem : Entity
	{
		public long userId
		{
			get;
			set;
		}

		public long uid
		{
			get;
			set;
		}

		public long templateUid
		{
			get;
			set;
		}

		public long productUid
		{
			get;
			set;
		}

		public short? requestQuantityType
		{
			get;
			set;
		}

		public decimal? adviseRequestQuantity
		{
			get;
			set;
		}

		public DateTime createdDatetime
		{
			get;
			set;
		}

		public DateTime updateDatetime
		{
			get;
			set;
		}

		public long? productUnitUid
		{
			get;
			set;
		}

		public SyncProductRequestTemplateItem()
		{
		}
	}
}
