/*
 * Runs another rule with one extra expected-matching item in force. calculate switches
 * result.PriorExpected on, appends the item to the context's expected rule and lets the wrapped
 * rule calculate. It then restores the flag and removes the item, so later rules see the earlier
 * state.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount.rule
{
    /// <summary>
    /// 指定优惠的规则.
    /// </summary>
    public class AssignDiscountRule : DiscountRule
    {

        /// <summary>
        /// 规则唯一标识.
        /// </summary>
        public const long discountRuleUid = 2000060000;

        /// <summary>
        /// 优惠方案模型类型.
        /// </summary>
        public DiscountModelType discountModelType;

        /// <summary>
        /// 需要指定的规则.
        /// </summary>
        private DiscountRule discountRule;

        /// <summary>
        /// 指定优惠的条件信息.
        /// </summary>
        private ExpectedMatchingRuleItem expectedRuleItem;

        public long getDiscountRuleUid()
        {
            return discountRuleUid;
        }

        public DiscountModelType getDiscountModelType()
        {
            return discountModelType;
        }

        public AssignDiscountRule(DiscountRule discountRule, ExpectedMatchingRuleItem expectedRuleItem)
        {
            this.discountRule = discountRule;
            this.expectedRuleItem = expectedRuleItem;
        }

        public virtual void calculate(DiscountContext context, DiscountResult result)
        {
            // The previous flag is saved first so that callers get their own value back; the
            // wrapped rule must be a SingleDiscountRule, or the cast below throws.
            bool priorExpected = result.PriorExpected;
            result.PriorExpected = true;
            context.ExpectedRule.ExpectedRuleItems.Add(expectedRuleItem);
            ((SingleDiscountRule)discountRule).calculate(context, result);
            result.PriorExpected = priorExpected;
            context.ExpectedRule.ExpectedRuleItems.Remove(expectedRuleItem);
        }

    }

}
