/*
 * Holds one user print template, with its printType, title and jsonData, in public
 * auto-properties; jsonData is kept as text and not parsed here.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncUserPrintTemplate : Entity
	{
		public long uid
		{
			get;
			set;
		}

		public long userId
		{
			get;
			set;
		}

		public long printType
		{
			get;
			set;
		}

		public string title
		{
			get;
			set;
		}

		public string jsonData
		{
			get;
			set;
		}

		public DateTime createdDateTime
		{
			get;
			set;
		}

		public DateTime sysUpdateDatetime
		{
			get;
			set;
		}

		public SyncUserPrintTemplate()
		{
		}
	}
}
