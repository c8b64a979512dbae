using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Named rule grouping promotions that may stack.
    /// </summary>
    [System.SerializableAttribute()]
    
    public class SyncPromotionStackableRule : Entity
    {
        /// <summary>
        /// 字段 userId 开始
        /// </summary>
        public Int64 userId { get; set; }

        /// <summary>
        /// 字段 uid 开始
        /// </summary>
        public Int64 uid { get; set; }

        /// <summary>
        /// 字段 name 开始
        /// </summary>
        public String name { get; set; }

        /// <summary>
        /// 字段 orderIndex 开始
        /// </summary>
        public Int16? orderIndex { get; set; }

        /// <summary>
        /// 字段 createdDatetime 开始
        /// </summary>
        public DateTime createdDatetime { get; set; }

        /// <summary>
        /// 字段 sysUpdateTime 开始
        /// </summary>
        public DateTime sysUpdateTime { get; set; }
    }
}
