/*
 * Describes a semi-finished product and, optionally, the finished product, unit and quantity it
 * yields, plus a minimum produce quantity and shelf-life values.
 */
using System;

using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncSemiFinishedProduct : Entity
    {
        public Int32 userId { get; set; }

        public Int64 uid { get; set; }

        public Int64 semiFinishedProductUid { get; set; }

        /// <summary>
        /// An Int32 value; the nullable finishedProduct fields below are not checked against it.
        /// </summary>
        public Int32 hasFinishedProduct { get; set; }

        public Int64? finishedProductUid { get; set; }

        public Int64? finishedProductUnitUid { get; set; }

        public Decimal? finishedProductQuantity { get; set; }

        public Decimal? minProduceQuantity { get; set; }

        /// <summary>
        /// shelfLife and shelfLifeMinute are separate nullable values; nothing here converts one
        /// into the other.
        /// </summary>
        public Int32? shelfLife { get; set; }

        /// <summary>
        /// 1.2.70  2022年5月24日 08:56:30 新增 effect following start
        /// </summary>
        public Int32? shelfLifeMinute { get; set; }

        /// <summary>
        /// 1.2.70  2022年5月24日 08:56:30 新增 effect following end
        /// 临期提醒设置
        /// </summary>
        public Int32? expiredRemindTime { get; set; }
    }
}
