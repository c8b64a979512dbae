using System;

using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Open table rule header.
    /// </summary>
    [System.SerializableAttribute()]
    public class SyncRestaurantOpenTableRule : Entity
    {
        /// <summary>
        /// 字段 organization.userId 开始
        /// </summary>
        public Int64 userId { get; set; }

        /// <summary>
        /// 字段 uid 开始
        /// </summary>
        public Int64 uid { get; set; }

        /// <summary>
        /// 字段 openTableType 开始
        /// </summary>
        public Int16 openTableType { get; set; }

        /// <summary>
        /// 字段 ruleType 开始
        /// </summary>
        public Int16 ruleType { get; set; }

        /// <summary>
        /// 字段 enable 开始
        /// </summary>
        public Int16 enable { get; set; }

        /// <summary>
        /// 字段 createdDateTime 开始
        /// </summary>
        public DateTime createdDateTime { get; set; }
    }
}
