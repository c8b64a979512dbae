using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Store details record.
    /// </summary>
    [System.SerializableAttribute()]
    
    public class SyncStoreInfo : Entity
    {
        /// <summary>
        /// 序号
        /// </summary>
        public Int64 id { get; set; }

        /// <summary>
        /// 用户账户Id
        /// </summary>
        public Int32 userId { get; set; }

        /// <summary>
        /// 联系人姓名
        /// </summary>
        public String contacterName { get; set; }

        /// <summary>
        /// 联系人电话
        /// </summary>
        public String contacterTel { get; set; }

        /// <summary>
        /// 统一社会信用代码
        /// </summary>
        public String number { get; set; }

        /// <summary>
        /// 门头照片地址
        /// </summary>
        public String storeOwnerPhotoUrl { get; set; }

        /// <summary>
        /// 经营范围
        /// </summary>
        public String businessScope { get; set; }

        /// <summary>
        /// 营业执照图片地址
        /// </summary>
        public String businessLicenseImageUrl { get; set; }

        /// <summary>
        /// 生成的评估图片地址
        /// </summary>
        public String evaluateUrl { get; set; }

        /// <summary>
        /// 评级
        /// </summary>
        public Int32 evaluateStars { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime createDateTime { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime updateDateTime { get; set; }
    }
}
