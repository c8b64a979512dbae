/*
 * Links a product uid to its last buy price for one user id. Both ids are non-nullable and default
 * to 0, while lastBuyPrice is a decimal? and stays null until assigned.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductPrice : Entity
    {
        private int _userId;
        private long _productUid;
        private decimal? _lastBuyPrice;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }
        public virtual long productUid
        {
            get { return _productUid; }
            set { _productUid = value; }
        }
        public virtual decimal? lastBuyPrice
        {
            get { return _lastBuyPrice; }
            set { _lastBuyPrice = value; }
        }
    }
}
