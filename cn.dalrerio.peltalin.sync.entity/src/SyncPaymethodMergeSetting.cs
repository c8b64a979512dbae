/*
 * Pairs a wxpayMethodCode with an alipayPayMethodCode under one showName, with an Int16 merge
 * value and creation and update times that are DateTime.MinValue until set.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncPaymethodMergeSetting : Entity
    {
        public Int32 userId { get; set; }

        public Int64 uid { get; set; }

        public Int32 wxpayMethodCode { get; set; }

        public Int32 alipayPayMethodCode { get; set; }

        /// <summary>
        /// 展示名称
        /// </summary>
        public String showName { get; set; }

        /// <summary>
        /// 是否合并
        /// </summary>
        public Int16 merge { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime createDateTime { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime sysUpdateTime { get; set; }
    }
}
