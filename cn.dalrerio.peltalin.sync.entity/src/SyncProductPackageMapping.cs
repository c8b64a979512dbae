/*
 * Links a package, through packageUserId and packageUid, to one productUid.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncProductPackageMapping : Entity
    {
        #region Properties
        public Int32 packageUserId { get; set; }

        public Int64 packageUid { get; set; }

        public Int64 productUid { get; set; }
        #endregion
    }
}
