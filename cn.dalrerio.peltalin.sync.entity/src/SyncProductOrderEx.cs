/*
 * Carries only an orderNo string, held in a private field behind a plain property; it is null
 * until assigned.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncProductOrderEx : Entity
    {
        #region Properties org訂單號orderNo
        //ORG PROP|ORIGINAL PROPERTY|2020-06-08 12:16:13|string orderNo|orderNo
        private String _orderNo;
        public String orderNo {
            get { return _orderNo; }
            set { _orderNo = value; }
        }
        #endregion
    }
}
