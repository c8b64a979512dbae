/*
 * Links a route, given by its userId and uid pair, to a storeId, with a long sortNumber for
 * position.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncDeliveryRouteItem : Entity
    {
        public long deliveryRouteUserId { get; set; }
        public long deliveryRouteUid { get; set; }
        public long storeId { get; set; }
        public long sortNumber { get; set; }
    }
}
