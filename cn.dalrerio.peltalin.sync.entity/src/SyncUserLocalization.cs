/*
 * Holds one localized text for a property of an entity, keyed by entityUid, entityPropertyCode and
 * localizationCode, in public auto-properties with no logic.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncUserLocalization : Entity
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

		public long entityUid
		{
			get;
			set;
		}

		public int entityPropertyCode
		{
			get;
			set;
		}

		public short localizationCode
		{
			get;
			set;
		}

		public string localizationText
		{
			get;
			set;
		}

		public DateTime dateTime
		{
			get;
			set;
		}

		public DateTime sysUpdateTime
		{
			get;
			set;
		}

		public SyncUserLocalization()
		{
		}
	}
}
