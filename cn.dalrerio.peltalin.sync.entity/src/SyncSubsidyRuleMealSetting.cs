/*
 * Holds one meal window of a rule in public auto-properties, with its start and end as TimeSpan
 * values and a per-meal amount.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncSubsidyRuleMealSetting : Entity
	{
		public long ruleUserId
		{
			get;
			set;
		}

		public long ruleUid
		{
			get;
			set;
		}

		public long mealType
		{
			get;
			set;
		}

		public string mealName
		{
			get;
			set;
		}

		/// <summary>
		/// hourStart and hourEnd default to TimeSpan.Zero, and nothing here checks that the start
		/// comes before the end.
		/// </summary>
		public TimeSpan hourStart
		{
			get;
			set;
		}

		public TimeSpan hourEnd
		{
			get;
			set;
		}

		public decimal mealSubsidiesAmount
		{
			get;
			set;
		}

		public SyncSubsidyRuleMealSetting()
		{
		}
	}
}
