/*
 * Records a table number and a sync time, with no other state or logic.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncTableServiceBell : Entity
    {

        public String tableNo { get; set; }

        public DateTime syncTime { get; set; }




    }

}
