/*
 * Holds only the uid of a product listed in a PromotionSecondProductHalfPriceGroup.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PromotionSecondProductHalfPrice
    {
        private long productUid;



        public virtual long ProductUid
        {
            get
            {
                return productUid;
            }
            set { productUid = value; }
        }
    }
}
