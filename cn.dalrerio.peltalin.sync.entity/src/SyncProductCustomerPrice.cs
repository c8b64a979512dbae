/*
 * Holds a customer-specific price entry for a product. It names the customer by both
 * customerUserId and customerUid and the product by productUid and categoryUid, with optional
 * quantity bounds.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductCustomerPrice : Entity
    {
        private int _userId;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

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

        /// <summary>
        /// An int, while customerUid is a long; the class keeps both and does not check that they
        /// refer to the same customer.
        /// </summary>
        private int _customerUserId;

        public virtual int customerUserId
        {
            get { return _customerUserId; }
            set { _customerUserId = value; }
        }

        private long _categoryUid;

        public virtual long categoryUid
        {
            get { return _categoryUid; }
            set { _categoryUid = value; }
        }

        private long _customerUid;

        public virtual long customerUid
        {
            get { return _customerUid; }
            set { _customerUid = value; }
        }

        /// <summary>
        /// Null means no price was set, distinct from a price of 0.
        /// </summary>
        private decimal? _price;

        public virtual decimal? price
        {
            get { return _price; }
            set { _price = value; }
        }

        /// <summary>
        /// An int code, not a bool, so any integer is stored.
        /// </summary>
        private int _salable;

        public virtual int salable
        {
            get { return _salable; }
            set { _salable = value; }
        }

        /// <summary>
        /// Both quantities are nullable decimals; nothing requires minQuantity to be at least
        /// baseQuantity or a multiple of it.
        /// </summary>
        private decimal? _minQuantity;

        public virtual decimal? minQuantity
        {
            get { return _minQuantity; }
            set { _minQuantity = value; }
        }

        private decimal? _baseQuantity;

        public virtual decimal? baseQuantity
        {
            get { return _baseQuantity; }
            set { _baseQuantity = value; }
        }
    }
}
