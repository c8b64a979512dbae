/*
 * Records a table number with an optional people count and the time it was synced.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncTablePeopleNum : Entity
    {

        public String tableNo { get; set; }

        public int? peopleNum { get; set; }

        public DateTime syncTime { get; set; }




    }

}
