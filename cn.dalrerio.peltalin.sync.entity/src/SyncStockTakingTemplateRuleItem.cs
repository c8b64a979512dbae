/*
 * Holds one rule item of a template, keyed by templateUserId and templateUid, with entityType,
 * entityKey, an includeType code and a nullable additional value.
 */
using System;

using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncStockTakingTemplateRuleItem : Entity
    {
        public Int64 templateUserId { get; set; }
        public Int64 templateUid { get; set; }
        public String entityType { get; set; }
        public Int64 entityKey { get; set; }
        public Int32 includeType { get; set; }
        public Int16? additional { get; set; }
    }
}
