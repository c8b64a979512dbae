/*
 * Holds one line of an outbound stock notice: product uid, name and barcode, three attribute
 * strings, and nullable original and updated stock quantities.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    
    public class SyncStockFlowOutNotifyItem : Entity
    {
        public Int64? productUid { get; set; }

        public String productName { get; set; }

        public String barcode { get; set; }

        public String attribute1 { get; set; }

        public String attribute2 { get; set; }

        public String attribute6 { get; set; }

        public Decimal? originalQuantity { get; set; }

        public Decimal? updateStock { get; set; }
    }
}
