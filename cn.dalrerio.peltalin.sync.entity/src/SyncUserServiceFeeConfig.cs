using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Service fee config.
    /// </summary>
    [System.SerializableAttribute()]
    
    public class SyncUserServiceFeeConfig : Entity
    {
        /// <summary>
        /// 字段 uid 开始
        /// </summary>
        public Int64 uid { get; set; }

        /// <summary>
        /// 字段 userId 开始
        /// </summary>
        public Int64 userId { get; set; }

        /// <summary>
        /// 字段 feeType 开始
        /// </summary>
        public Int16 feeType { get; set; }

        /// <summary>
        /// 字段 feeValue 开始
        /// </summary>
        public Decimal feeValue { get; set; }

        /// <summary>
        /// 字段 maxFeeValue 开始
        /// </summary>
        public Decimal? maxFeeValue { get; set; }

        /// <summary>
        /// 字段 freeCondition 开始
        /// </summary>
        public String freeCondition { get; set; }
    }
}
