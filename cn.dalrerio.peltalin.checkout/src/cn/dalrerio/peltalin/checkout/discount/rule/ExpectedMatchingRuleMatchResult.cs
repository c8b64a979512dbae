/*
 * Pairs one expected-matching rule with two collections, a count map keyed by nullable long and a
 * list of matched rule items, both created empty for each instance.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount.rule
{
    /// <summary>
    /// 预期匹配规则匹配结果.
    /// </summary>

    public class ExpectedMatchingRuleMatchResult
    {

        /// <summary>
        /// 预期匹配规则.
        /// </summary>
        private ExpectedMatchingRule expectedMatchingRule;

        /// <summary>
        /// 每个优惠对象的规则匹配次数统计.
        /// </summary>
        private IDictionary<long?, int> matchCount = new Dictionary<long?, int>();

        /// <summary>
        /// 匹配成功的条目信息.
        /// </summary>
        private List<ExpectedMatchingRuleItem> matchedExpectedMatchingRuleItems = new List<ExpectedMatchingRuleItem>();

        /// <summary>
        /// 实例化ExpectedMatchingRuleMatchResult对象.
        /// </summary>
        /// <param name="expectedMatchingRule">预期匹配规则.</param>
        public ExpectedMatchingRuleMatchResult(ExpectedMatchingRule expectedMatchingRule)
        {
            // Only the rule is stored; the collections start empty and the rule reference is not
            // checked for null.
            this.expectedMatchingRule = expectedMatchingRule;
        }

    }
}
