/*
 * Holds one text entry: its content, an Int32 contentType code, the owner userId and uid, and a
 * creation time.
 */
using System;

using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncOrderNoteQuickPhrases : DalreRio.Ood.Kernel.Entity
    {
        public Int64 userId { get; set; }

        public Int64 uid { get; set; }

        public Int32 contentType { get; set; }

        public String content { get; set; }

        public DateTime createdDatetime { get; set; }

    }
}
