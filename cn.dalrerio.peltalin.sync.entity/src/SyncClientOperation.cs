/*
 * Plain Entity subtype holding a postDb integer and a datetime stamp, with no logic.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncClientOperation : Entity
    {

        public int postDb { get; set; }

        public DateTime datetime { get; set; }




    }

}
