using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Combo promotion category.
    /// </summary>
    [System.SerializableAttribute()]
    public class SyncPromotionComboCategory : Entity
    {
        /// <summary>
        /// 字段 organization.userId 开始
        /// </summary>
        public Int32 userId { get; set; }

        /// <summary>
        /// 字段 uid 开始
        /// </summary>
        public Int64 uid { get; set; }

        /// <summary>
        /// 字段 name 开始
        /// </summary>
        public String name { get; set; }

        /// <summary>
        /// 字段 enable 开始
        /// </summary>
        public Int16 enable { get; set; }

        /// <summary>
        /// 字段 displayOrder 开始
        /// </summary>
        public Int32? displayOrder { get; set; }
    }
}
