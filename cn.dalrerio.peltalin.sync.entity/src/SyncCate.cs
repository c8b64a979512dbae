/*
 * Holds per-product category settings for one user: a self-service permission, printer and label
 * printer uid strings, weighing and counting flags, a sell state, and whether the sale quantity
 * may be changed. userId is a plain int and defaults to 0, while every other member is nullable or
 * a string and starts as null. Properties store and return values unchanged.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 同步品类entity
    /// </summary>
    public class SyncCate : Entity
    {
        private int _userId;
        private long? _productUid;
        private int? _canSelfHelp;
        private string _printerUids;
        private string _labelPrinterUids;
        private int? _isWeighing;
        private int? _isCounting;
        private int? _sellState;
        private short? _isAllowUpdateSaleQuantity;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public virtual long? productUid
        {
            get { return _productUid; }
            set { _productUid = value; }
        }

        public virtual int? canSelfHelp
        {
            get { return _canSelfHelp; }
            set { _canSelfHelp = value; }
        }

        /// <summary>
        /// Printer uids are held as a single string, not a collection; any splitting or parsing
        /// happens outside this class.
        /// </summary>
        public virtual string printerUids
        {
            get { return _printerUids; }
            set { _printerUids = value; }
        }

        public virtual string labelPrinterUids
        {
            get { return _labelPrinterUids; }
            set { _labelPrinterUids = value; }
        }

        public virtual int? isWeighing
        {
            get { return _isWeighing; }
            set { _isWeighing = value; }
        }

        public virtual int? isCounting
        {
            get { return _isCounting; }
            set { _isCounting = value; }
        }

        public virtual int? sellState
        {
            get { return _sellState; }
            set { _sellState = value; }
        }

        /// <summary>
        /// short? holds at most 32767, unlike the int? flags beside it.
        /// </summary>
        public virtual short? isAllowUpdateSaleQuantity
        {
            get { return _isAllowUpdateSaleQuantity; }
            set { _isAllowUpdateSaleQuantity = value; }
        }
    }
}
