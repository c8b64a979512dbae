/*
 * Has the same fields as SyncStockTakingTemplateRuleItem plus a long id; each item points to its
 * template through templateUserId and templateUid.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncStockTakingTemplateSelectionRuleItem : Entity
    {
        public Int64 id { get; set; }
        public Int64 templateUserId { get; set; }
        public Int64 templateUid { get; set; }
        public String entityType { get; set; }
        public Int64 entityKey { get; set; }
        public Int32 includeType { get; set; }
        public Int16? additional { get; set; }
    }
}
