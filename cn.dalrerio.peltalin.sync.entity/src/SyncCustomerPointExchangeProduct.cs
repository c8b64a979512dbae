/*
 * Holds the points needed to exchange for one unit of a given product under an account;
 * SyncCustomerPointRule carries a field of the same name but has no productUid.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Per-product exchange cost, keyed by productUid; every field is nullable.
    /// </summary>
    public class SyncCustomerPointExchangeProduct : Entity
    {
        private int? _userId;
        private long? _productUid;
        /// <summary>
        /// Decimal, so a fractional point cost fits; null means the record sets no cost.
        /// </summary>
        private decimal? _pointExchangeOneProduct;

        public virtual int? userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public virtual decimal? pointExchangeOneProduct
        {
            get { return _pointExchangeOneProduct; }
            set { _pointExchangeOneProduct = value; }
        }

        public virtual long? productUid
        {
            get { return _productUid; }
            set { _productUid = value; }
        }
    }
}
