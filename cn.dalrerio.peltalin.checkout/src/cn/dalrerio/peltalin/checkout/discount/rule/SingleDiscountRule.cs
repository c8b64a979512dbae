/*
 * Extends DiscountRule with calculate, which works on a context and a result; doCal defaults to
 * true.
 */
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount.rule
{

    public interface SingleDiscountRule : DiscountRule
    {
        /// <param name="doCal"> 是否真实计算 </param>
        bool calculate(DiscountContext context, DiscountResult result, bool doCal = true);
    }

}
