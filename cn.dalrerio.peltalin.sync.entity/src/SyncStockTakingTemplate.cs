/*
 * Holds a named template with an Int16 enable value, a productOrderBy string, and non-nullable
 * creation and update times that are DateTime.MinValue until set.
 */
using System;

using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncStockTakingTemplate : Entity
    {
        public Int64 id { get; set; }
        public Int64 userId { get; set; }
        public Int64 uid { get; set; }
        public String name { get; set; }
        public Int16 enable { get; set; }
        /// <summary>
        /// A string; its format is not defined here.
        /// </summary>
        public String productOrderBy { get; set; }
        public DateTime createdDatetime { get; set; }
        public DateTime sysUpdateDatetime { get; set; }
    }
}
