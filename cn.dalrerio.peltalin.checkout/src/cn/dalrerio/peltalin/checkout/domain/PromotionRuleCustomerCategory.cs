/*
 * Links one promotion rule to one customer category by their uids. The link carries its own uid,
 * and the class holds no logic.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PromotionRuleCustomerCategory
    {
        private long uid;

        private long customerCategoryUid;

        private long promotionRuleUid;

        public virtual long Uid
        {
            get
            {
                return uid;
            }
            set { uid = value; }
        }

        public virtual long CustomerCategoryUid
        {
            get
            {
                return customerCategoryUid;
            }
            set { customerCategoryUid = value; }
        }

        public virtual long PromotionRuleUid
        {
            get
            {
                return promotionRuleUid;
            }
            set { promotionRuleUid = value; }
        }
    }
}
