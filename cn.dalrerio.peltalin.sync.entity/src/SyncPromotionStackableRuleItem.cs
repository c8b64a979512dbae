using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Puts one promotion rule into a stackable rule.
    /// </summary>
    [System.SerializableAttribute()]
    public class SyncPromotionStackableRuleItem : Entity
    {
        /// <summary>
        /// 字段 userId 开始
        /// </summary>
        public Int64 userId { get; set; }

        /// <summary>
        /// 字段 stackableRuleUid 开始
        /// </summary>
        public Int64 stackableRuleUid { get; set; }

        /// <summary>
        /// 字段 promotionRuleUserId 开始
        /// </summary>
        public Int64 promotionRuleUserId { get; set; }

        /// <summary>
        /// 字段 promotionRuleUid 开始
        /// </summary>
        public Int64 promotionRuleUid { get; set; }

        /// <summary>
        /// 字段 orderIndex 开始
        /// </summary>
        public Int32? orderIndex { get; set; }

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
