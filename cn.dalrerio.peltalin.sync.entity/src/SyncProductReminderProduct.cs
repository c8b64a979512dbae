/*
 * Links a product reminder, through productReminderUserId and productReminderUid, to one
 * productUid.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncProductReminderProduct : Entity
    {
        #region Properties
        public Int32 productReminderUserId { get; set; }

        public Int64 productReminderUid { get; set; }

        public Int64 productUid { get; set; }
        #endregion
    }
}
