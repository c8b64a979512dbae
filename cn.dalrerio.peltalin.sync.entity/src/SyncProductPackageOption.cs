/*
 * Holds one named option of a package, keyed by packageUserId and packageUid, with an optional
 * orderIndex and an optionProductUid.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncProductPackageOption : Entity
    {
        #region Properties
        public Int32 packageUserId { get; set; }

        public Int64 packageUid { get; set; }

        public String optionName { get; set; }

        public Int32? orderIndex { get; set; }

        public Int64 optionProductUid { get; set; }
        #endregion
    }
}
