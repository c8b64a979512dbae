/*
 * Ties one product uid to a redemption group uid and an option package uid, on top of
 * PromotionRuleConfiguration. It adds no logic and overrides nothing.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PromotionProductRedemptionNew : PromotionRuleConfiguration
    {
        private long uid;

        private long productUid;

        private long promotionProductRedemptionGroupUid;

        private long promotionOptionPackageUid;


        public virtual long Uid { get { return uid; } set { uid = value; } }


        public virtual long ProductUid { get { return productUid; } set { productUid = value; } }

        public virtual long PromotionProductRedemptionGroupUid { get { return promotionProductRedemptionGroupUid; } set { promotionProductRedemptionGroupUid = value; } }

        public virtual long PromotionOptionPackageUid { get { return promotionOptionPackageUid; } set { promotionOptionPackageUid = value; } }
    }
}
