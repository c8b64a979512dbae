/*
 * Stores an SN string for a productUid with an Int16 state code, plus creation and update times
 * that are DateTime.MinValue until set.
 */
using System;

using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncProductSN : Entity
    {
        public Int64 id { get; set; }

        public Int64 userId { get; set; }

        public Int64 productUid { get; set; }

        public String SN { get; set; }

        public Int16 state { get; set; }

        public DateTime createDateTime { get; set; }

        public DateTime sysUpdateTime { get; set; }
    }
}
