/*
 * Ties an attribute uid to a product uid, an optional unit uid that is null when unset, and a
 * Decimal quantity.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncFlavorProduct : Entity
    {
        public Int32 userId { get; set; }
        public Int64 productattributeUid { get; set; }
        public Int64 productUid { get; set; }
        public Int64? productUnitUid { get; set; }
        public Decimal productQuantity { get; set; }
    }
}
