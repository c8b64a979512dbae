using System;

using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Links a table to an open table rule.
    /// </summary>
    [System.SerializableAttribute()]
    public class SyncRestaurantOpenTableArea : Entity
    {
        /// <summary>
        /// 字段 ruleUserId 开始
        /// </summary>
        public Int64 ruleUserId { get; set; }

        /// <summary>
        /// 字段 ruleUid 开始
        /// </summary>
        public Int64 ruleUid { get; set; }

        /// <summary>
        /// 字段 tableUid 开始
        /// </summary>
        public Int64 tableUid { get; set; }
    }
}
