/*
 * Maps a productUid to a productAttributePackageUid, with Int16 isRequired and packageType codes
 * and an optional selectedNumLimit that stays null when unset.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncProductAttributePackageMapping : Entity
    {
        public Int32 userId { get; set; }

        public Int64 productUid { get; set; }

        public Int64 productAttributePackageUid { get; set; }

        public Int16 isRequired { get; set; }

        /// <summary>
        /// 套餐类型
        /// </summary>
        public Int16 packageType { get; set; }

        /// <summary>
        /// 字段 selectedNumLimit 开始
        /// </summary>
        public Int32? selectedNumLimit { get; set; }
    }
}
