/*
 * Holds a named package owned by a userId and uid, with an Int16 enable value and a creation time.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncProductPackage : Entity
    {
        #region Properties
        public Int32 userId { get; set; }

        public Int64 uid { get; set; }

        public String name { get; set; }

        public Int16 enable { get; set; }

        public DateTime createdDateTime { get; set; }
        #endregion
    }
}
