/*
 * Holds one stock batch of a product: an optional supplier, a batch number, production and expiry
 * dates, two stock figures, an add-type code, an enabled value and an optional area.
 */
using System;
using DalreRio.Ood.Kernel;


namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductBatch : Entity
    {
        private long _uid;

        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        private long _productUid;

        public virtual long productUid
        {
            get { return _productUid; }
            set { _productUid = value; }
        }

        private long? _supplierUid;

        public virtual long? supplierUid
        {
            get { return _supplierUid; }
            set { _supplierUid = value; }
        }

        /// <summary>
        /// Two stock figures are kept: this non-nullable stock and the nullable currentStock. The
        /// class does not update or compare them, so each holds whatever was last assigned.
        /// </summary>
        private decimal _stock;

        public virtual decimal stock
        {
            get { return _stock; }
            set { _stock = value; }
        }

        private string _batchNO;

        public virtual string batchNO
        {
            get { return _batchNO; }
            set { _batchNO = value; }
        }

        /// <summary>
        /// Both dates are nullable, so a batch may have neither; nothing checks that expiryDate
        /// falls after productionDate.
        /// </summary>
        private DateTime? _productionDate;

        public virtual DateTime? productionDate
        {
            get { return _productionDate; }
            set { _productionDate = value; }
        }

        private DateTime? _expiryDate;

        public virtual DateTime? expiryDate
        {
            get { return _expiryDate; }
            set { _expiryDate = value; }
        }

        private string _remarks;

        public virtual string remarks
        {
            get { return _remarks; }
            set { _remarks = value; }
        }

        /// <summary>
        /// Unlike the nullable batch dates, this timestamp reads as DateTime.MinValue when unset.
        /// </summary>
        private DateTime _datetime;

        public virtual DateTime datetime
        {
            get { return _datetime; }
            set { _datetime = value; }
        }

        private decimal? _currentStock;

        public virtual decimal? currentStock
        {
            get { return _currentStock; }
            set { _currentStock = value; }
        }

        private int _addType;

        public virtual int addType
        {
            get { return _addType; }
            set { _addType = value; }
        }

        /// <summary>
        /// The int codes addType and enabled take any integer; no allowed values are defined here.
        /// </summary>
        private int _enabled;

        public virtual int enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public long? areaUid { get; set; }
    }
}
