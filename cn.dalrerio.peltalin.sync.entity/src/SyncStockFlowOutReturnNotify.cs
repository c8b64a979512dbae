/*
 * Holds a company string, a dateTime and an items string, with no structure imposed on items here.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncStockFlowOutReturnNotify : Entity
    {
        public String company { get; set; }

        public DateTime dateTime { get; set; }

        public String items { get; set; }
    }
}
