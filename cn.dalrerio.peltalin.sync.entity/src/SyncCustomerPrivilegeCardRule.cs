using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Privilege card rule with sell window, validity window and limits.
    /// </summary>
    [System.SerializableAttribute()]
    public class SyncCustomerPrivilegeCardRule : Entity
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
        /// 字段 name 开始
        /// </summary>
        public String name { get; set; }

        /// <summary>
        /// 字段 avaliableDays 开始
        /// </summary>
        public Int32? avaliableDays { get; set; }

        /// <summary>
        /// 字段 sellStartTime 开始
        /// </summary>
        public DateTime? sellStartTime { get; set; }

        /// <summary>
        /// 字段 sellEndTime 开始
        /// </summary>
        public DateTime? sellEndTime { get; set; }

        /// <summary>
        /// 字段 avaliableBeginTime 开始
        /// </summary>
        public DateTime? avaliableBeginTime { get; set; }

        /// <summary>
        /// 字段 avaliableEndTime 开始
        /// </summary>
        public DateTime? avaliableEndTime { get; set; }

        /// <summary>
        /// 字段 sellPrice 开始
        /// </summary>
        public Decimal sellPrice { get; set; }

        /// <summary>
        /// 字段 enable 开始
        /// </summary>
        public Int32 enable { get; set; }

        /// <summary>
        /// 字段 description 开始
        /// </summary>
        public String description { get; set; }

        /// <summary>
        /// 字段 sellPersonLimit 开始
        /// </summary>
        public Int32? sellPersonLimit { get; set; }

        /// <summary>
        /// 字段 maxQuantity 开始
        /// </summary>
        public Int32? maxQuantity { get; set; }

        /// <summary>
        /// 字段 soldQuantity 开始
        /// </summary>
        public Int32 soldQuantity { get; set; }

        /// <summary>
        /// 字段 avaliableType 开始
        /// </summary>
        public Int16 avaliableType { get; set; }

        /// <summary>
        /// 字段 avaliableAfterDays 开始
        /// </summary>
        public Int32? avaliableAfterDays { get; set; }

        /// <summary>
        /// 字段 paymethods 开始
        /// </summary>
        public String paymethods { get; set; }
    }
}
