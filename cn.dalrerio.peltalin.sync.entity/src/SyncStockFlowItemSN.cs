using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Serial number entry inside a stock flow item.
    /// </summary>
    [System.SerializableAttribute()]
    public class SyncStockFlowItemSN : Entity
    {
        #region Properties
        //ORG PROP|MODIFY|2019-09-25 16:58:11|long syncId|syncId
        //ORG PROP|MODIFY|2019-09-25 16:58:11|long stockFlowId|stockFlowId
        //ORG PROP|MODIFY|2019-09-25 16:58:11|long stockFlowItemId|stockFlowItemId
        //ORG PROP|MODIFY|2019-09-25 16:58:11|long userId|userId
        //ORG PROP|MODIFY|2019-09-25 16:58:11|long productUid|productUid
        //ORG PROP|MODIFY|2019-09-25 16:58:11|string SN|sN
        //ORG PROP|MODIFY|2019-09-25 16:58:11|short operateType|operateType
        //ORG PROP|MODIFY|2019-09-25 16:58:11|short enabled|enabled
        //ORG PROP|MODIFY|2019-09-25 16:58:11|DateTime createdDateTime|createdDateTime
        //ORG PROP|MODIFY|2019-09-25 16:58:11|DateTime? confirmDateTime|confirmDateTime
        //ORG PROP|MODIFY|2019-09-25 16:58:11|DateTime? refuseDateTime|refuseDateTime

        public Int64 syncId { get; set; }

        /// <summary>
        /// stockFlowId and stockFlowItemId point at the flow and line.
        /// </summary>
        public Int64 stockFlowId { get; set; }

        public Int64 stockFlowItemId { get; set; }

        public Int64 userId { get; set; }

        public Int64 productUid { get; set; }

        public String SN { get; set; }

        /// <summary>
        /// operateType is an Int16 code defined elsewhere.
        /// </summary>
        public Int16 operateType { get; set; }

        public Int16 enabled { get; set; }

        public DateTime createdDateTime { get; set; }

        /// <summary>
        /// Nullable; at most one of confirm or refuse is expected, but nothing here enforces it.
        /// </summary>
        public Nullable<DateTime> confirmDateTime { get; set; }

        public Nullable<DateTime> refuseDateTime { get; set; }
        #endregion
    }
}
