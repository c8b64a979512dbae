using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Payment record of a self service order.
    /// </summary>
    [System.SerializableAttribute()]
    public class SyncSelfServiceOrderPayInfo : Entity
    {
        /// <summary>
        /// 字段 organization.id 开始
        /// </summary>
        public Int64 id { get; set; }

        /// <summary>
        /// 字段 userId 开始
        /// </summary>
        public Int64 userId { get; set; }

        /// <summary>
        /// 字段 productOrderId 开始
        /// </summary>
        public Int64 productOrderId { get; set; }

        /// <summary>
        /// 字段 orderNo 开始
        /// </summary>
        public String orderNo { get; set; }

        /// <summary>
        /// 字段 datetime 开始
        /// </summary>
        public DateTime datetime { get; set; }

        /// <summary>
        /// 字段 payMethodCode 开始
        /// </summary>
        public Int32 payMethodCode { get; set; }

        /// <summary>
        /// 字段 payMethodName 开始
        /// </summary>
        public String payMethodName { get; set; }

        /// <summary>
        /// 字段 payAmount 开始
        /// </summary>
        public Decimal payAmount { get; set; }

        /// <summary>
        /// 字段 extendOrderNo 开始
        /// </summary>
        public String extendOrderNo { get; set; }

        /// <summary>
        /// 字段 state 开始
        /// </summary>
        public Int16 state { get; set; }
    }
}
