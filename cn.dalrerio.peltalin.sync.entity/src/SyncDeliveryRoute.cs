/*
 * Holds one delivery route row: ids, a routeNumber and routeName, a short enable value, and
 * creation and update times that are DateTime.MinValue until set.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncDeliveryRoute : Entity
    {
        public long id { get; set; }
        public long userId { get; set; }
        public long uid { get; set; }
        public String routeNumber { get; set; }
        public String routeName { get; set; }
        public short enable { get; set; }
        public DateTime createdDateTime { get; set; }
        public DateTime sysUpdateTime { get; set; }
        public long createUserId { get; set; }
    }
}
