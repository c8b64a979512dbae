/*
 * The base contract for discount rules: each rule reports its DiscountModelType.
 */
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount.rule
{

    public interface DiscountRule
    {
        DiscountModelType getDiscountModelType();
    }
}
