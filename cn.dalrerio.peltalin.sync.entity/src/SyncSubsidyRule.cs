/*
 * Holds a subsidy rule's settings in public auto-properties with no logic. subsidyDay and
 * resetSubsidies are nullable, while the amount, flags and timestamps read 0 or DateTime.MinValue
 * until set.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncSubsidyRule : Entity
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

		public string ruleName
		{
			get;
			set;
		}

		public short ruleType
		{
			get;
			set;
		}

		public decimal subsidyAmount
		{
			get;
			set;
		}

		public int? subsidyDay
		{
			get;
			set;
		}

		public short? resetSubsidies
		{
			get;
			set;
		}

		public short isWhole
		{
			get;
			set;
		}

		public short enable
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

		public SyncSubsidyRule()
		{
		}
	}
}
