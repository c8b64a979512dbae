/*
 * Carries a coupon code string with a commission uid, as two plain auto-properties.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionCouponCode:Entity
    {
        public long commissionUId { get; set; }
       
        public string code { get; set; }
    }
}
