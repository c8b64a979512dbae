/*
 * Holds one item of a selection rule, linked through productSelectionRuleUid, naming a target
 * through entityType and entityKey with an includeType code.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    
    public class SyncShoppingCardProductSelectionRuleItem : Entity
    {
        public Int64 uid { get; set; }

        public Int64 userId { get; set; }

        public Int64 productSelectionRuleUid { get; set; }

        public String entityType { get; set; }

        public Int64 entityKey { get; set; }

        public Int32 includeType { get; set; }
    }
}
