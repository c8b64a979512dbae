/*
 * Link record pairing one customer category uid with one point exchange rule uid; it holds no
 * logic.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class CustomerPointExchangeProductAndMoneyCustomerCategory
    {
        private long customerCategoryUid;

        private long pointExchangeRuleUid;

        public virtual long CustomerCategoryUid { get { return customerCategoryUid; } set { customerCategoryUid = value; } }

        public virtual long PointExchangeRuleUid { get { return pointExchangeRuleUid; } set { pointExchangeRuleUid = value; } }
    }
}
