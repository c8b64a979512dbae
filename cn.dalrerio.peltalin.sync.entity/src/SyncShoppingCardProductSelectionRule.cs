/*
 * Holds a selection rule tied to shoppingCardRuleUid, with isIncludeAll stored as an Int32 rather
 * than a bool.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    
    public class SyncShoppingCardProductSelectionRule : Entity
    {
        public Int64 uid { get; set; }

        public Int64 userId { get; set; }

        public Int64 shoppingCardRuleUid { get; set; }

        public Int32 isIncludeAll { get; set; }
    }
}
