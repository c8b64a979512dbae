/*
 * Holds a refund request's ids, state, comment and two timestamps as public auto-properties with
 * no logic.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProductOrderRefundRequest : Entity
	{
		public int id
		{
			get;
			set;
		}

		public long uid
		{
			get;
			set;
		}

		public int productOrderId
		{
			get;
			set;
		}

		public int productOrderUserId
		{
			get;
			set;
		}

		/// <summary>
		/// state reads 0 and both timestamps read DateTime.MinValue until assigned, and no allowed
		/// states are enforced here.
		/// </summary>
		public short state
		{
			get;
			set;
		}

		public string comment
		{
			get;
			set;
		}

		public DateTime createDateTime
		{
			get;
			set;
		}

		public DateTime updateDateTime
		{
			get;
			set;
		}

		public SyncProductOrderRefundRequest()
		{
		}
	}
}
