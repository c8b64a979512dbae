using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Store commitment record.
    /// </summary>
    [System.SerializableAttribute()]
    
    public class SyncStoreCommitment : Entity
    {
        /// <summary>
        /// 序号
        /// </summary>
        public Int64 id { get; set; }

        /// <summary>
        /// 用戶账号ID
        /// </summary>
        public Int32 userId { get; set; }

        /// <summary>
        /// 唯一ID
        /// </summary>
        public Int64 uid { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public String title { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public String content { get; set; }

        /// <summary>
        /// 签名
        /// </summary>
        public String signature { get; set; }

        /// <summary>
        /// 日期时间
        /// </summary>
        public DateTime datetime { get; set; }

        /// <summary>
        /// 状态
        /// 0 检测中
        /// 1 审核通过
        ///  2 审核驳回
        ///  3校验不通过
        /// </summary>
        public Int32 status { get; set; }
    }
}
