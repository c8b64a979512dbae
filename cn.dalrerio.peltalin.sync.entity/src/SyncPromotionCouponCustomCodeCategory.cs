using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Category for custom coupon codes.
    /// </summary>
    [System.SerializableAttribute()]

    public class SyncPromotionCouponCustomCodeCategory : Entity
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
        /// 字段 name 开始
        /// </summary>
        public String name { get; set; }

        /// <summary>
        /// 字段 orderIndex 开始
        /// </summary>
        public Int32? orderIndex { get; set; }
    }
}
