/*
 * Pairs a productUid with a supplierUid, with a sourceType code, nullable lastBuyPrice and
 * buyPrice, and an optional Int16 isDefault.
 */
using System;

using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]

    public class SyncProductSupplierRange : Entity
    {
        public Int64 userId { get; set; }

        public Int64 productUid { get; set; }

        public Int64 supplierUid { get; set; }

        public Int32 sourceType { get; set; }

        public Decimal? lastBuyPrice { get; set; }

        public Decimal? buyPrice { get; set; }

        public Int16? isDefault { get; set; }
    }
}
