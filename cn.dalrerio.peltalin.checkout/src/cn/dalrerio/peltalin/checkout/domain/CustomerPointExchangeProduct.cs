/*
 * Plain data holder pairing a product uid with the nullable number of points one unit of that
 * product costs.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class CustomerPointExchangeProduct
    {
        private long productUid;

        private decimal? pointExchangeOneProduct;

        public virtual long ProductUid { get { return productUid; } set { productUid = value; } }

        public virtual decimal? PointExchangeOneProduct { get { return pointExchangeOneProduct; } set { pointExchangeOneProduct = value; } }

    }
}
