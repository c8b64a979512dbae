/*
 * Holds a message bounded by beginTime and endTime, with enable, forEshop and forRshop stored as
 * Int32 values rather than bools.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncEshopRemind : Entity
    {
        public long id { get; set; }
        public Int32 userId { get; set; }
        public DateTime beginTime { get; set; }
        public DateTime endTime { get; set; }
        public Int32 enable { get; set; }
        public String message { get; set; }
        public Int32 forEshop { get; set; }
        public Int32 forRshop { get; set; }
    }
}
