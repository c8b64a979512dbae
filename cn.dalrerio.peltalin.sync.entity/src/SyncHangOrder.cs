/*
 * Records a payment against a held order: the hangOrderUid, a pay method code, an amount and a
 * time, plus a local order number and a customer uid. The string identifiers and userId start as
 * null, while the payment fields are non-nullable.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncHangOrder : Entity
    {
        private Int32? _userId = null;
        public virtual Int32? userId
        {
            get { return this._userId; }
            set { this._userId = value; }
        }

        private string _hangOrderUid = null;
        public virtual string hangOrderUid
        {
            get { return this._hangOrderUid; }
            set { this._hangOrderUid = value; }
        }

        /// <summary>
        /// This and the next two properties are not virtual, unlike the rest, so a subclass cannot
        /// override them.
        /// </summary>
        private Int32 _payMethodCode = new Int32();
        public Int32 payMethodCode
        {
            get { return this._payMethodCode; }
            set { this._payMethodCode = value; }
        }

        private decimal _payAmount = new decimal();
        public decimal payAmount
        {
            get { return this._payAmount; }
            set { this._payAmount = value; }
        }

        /// <summary>
        /// new DateTime() gives DateTime.MinValue, which is what an unset payTime reads as.
        /// </summary>
        private DateTime _payTime = new DateTime();
        public DateTime payTime
        {
            get { return this._payTime; }
            set { this._payTime = value; }
        }

        private string _localOrderNo = null;
        public virtual string localOrderNo
        {
            get { return this._localOrderNo; }
            set { this._localOrderNo = value; }
        }

        private string _customerUid = null;
        public virtual string customerUid
        {
            get { return this._customerUid; }
            set { this._customerUid = value; }
        }


    }

}
