/*
 * Holds one line: product uid, name, barcode, and nullable Decimal original and updated stock
 * quantities.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncStockFlowOutReturnNotifyItem : Entity
    {
        public Int64? productUid { get; set; }

        public String productName { get; set; }

        public String barcode { get; set; }

        public Decimal? originalQuantity { get; set; }

        public Decimal? updateStock { get; set; }
    }
}
