using System;

using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Outbound stock notification.
    /// </summary>
    [System.SerializableAttribute()]
    public class SyncStockFlowOutNotify : Entity
    {
        /// <summary>
        /// 单据类型
        /// Transfer = 0 //调拨出库
        /// 
        /// Damage = 1 //报损出库
        /// 
        /// Loss = 2 //报溢出库
        /// 
        /// Self = 3 //领用出库
        /// 
        /// Other = 4 //其他出库
        /// 
        /// SupplierReturn = 5 //供应商退货
        /// 
        /// PurchaseReturn=6 //采购退货
        /// 
        /// Custom = 100 //自定义流水
        /// </summary>
        public Int32 Type { get; set; }

        public String company { get; set; }

        public DateTime dateTime { get; set; }

        /// <summary>
        /// Items are kept as one string, not a typed list.
        /// </summary>
        public String items { get; set; }
    }
}
