/*
 * Holds one numbered cycle of a product reminder: cycleNo and cycleDays, and for each of sms and
 * wx an Int16 notice value with its content text.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncProductReminderCycle : Entity
    {
        #region Properties
        public Int32 id { get; set; }

        public Int32 productReminderUserId { get; set; }

        public Int64 productReminderUid { get; set; }

        public Int32 cycleNo { get; set; }

        public Int32 cycleDays { get; set; }

        public Int16 smsNotice { get; set; }

        public String smsContent { get; set; }

        public Int16 wxNotice { get; set; }

        public String wxContent { get; set; }
        #endregion
    }
}
