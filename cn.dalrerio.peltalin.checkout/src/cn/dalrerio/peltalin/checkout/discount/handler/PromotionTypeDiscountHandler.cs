/*
 * Handlers that apply one discount rule to a result, each with a plain calculate and a
 * calculateExpected that serves a caller-supplied list of expected rule items. The abstract base
 * holds the context and the rule, and the subclasses cast the rule to PromotionDSLRule or
 * SingleDiscountRule and pass doCal through unchanged. The promotion-type handler runs a whole
 * list of configurations, while the single-rule handler runs one configuration chosen by the
 * context setup. Each method returns true when at least one underlying rule calculation returned
 * true. calculateExpected removes every item it serves from the caller's list, so the items left
 * afterwards are those no handler consumed.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.discount.rule;
using cn.dalrerio.peltalin.checkout.discount.rule.promotion;
using System.Linq;

namespace cn.dalrerio.peltalin.checkout.discount.handler
{
    // 促销主规则
    // 促销折扣（批量促销折扣，内置有各折扣子规则，折扣处理器实现的折扣不在子规则范围内）

    // 找赠主规则
    // 找赠折扣
    public class PromotionTypeDiscountHandler : DiscountHandler
    {
        public PromotionTypeDiscountHandler(DiscountContext context, DiscountRule discountRule)
            : base(context, discountRule)
        {
        }

        /// <summary>
        /// Null until DiscountHandlerContext assigns it, after which it is the same list object
        /// held in the context's result dictionary. The context then strips configurations claimed
        /// by single-rule handlers from this very list.
        /// </summary>
        private List<PromotionRuleConfiguration> promotions;

        public List<PromotionRuleConfiguration> Promotions
        {
            get
            {
                return promotions;
            }

            set
            {
                promotions = value;
            }
        }

        /// <summary>
        /// 计算折扣
        /// </summary>
        /// <returns></returns>
        public override bool calculate(DiscountResult result, bool doCal = true)
        {
            // Both passes always run: expected matches first, then every configuration with no
            // expected item, including ones the first pass already used. An empty list returns
            // false at once.
            if (promotions.Count <= 0)
            {
                return false;
            }

            bool calculateResult = false;
            if (calculateExpectedPromotions(result, doCal))
            {
                calculateResult = true;
            }

            if (calculateDefaultPromotions(result, doCal))
            {
                calculateResult = true;
            }

            return calculateResult;
        }

        public bool calculate(DiscountResult result, PromotionRuleConfiguration promotion, bool doCal = true)
        {
            // Narrows the selected expected matches to those whose RuleUid, with null read as 0,
            // equals this configuration's Uid. With no match it runs one plain calculation;
            // otherwise it runs one calculation per match and none without an item.
            var matchedRules = context.ExpectedRule.getSelectedExpectedMatch(discountRule.getDiscountModelType(), result.getExpectedMatchedRuleItemCount())
                .Where(i => i.ExpectedRuleItem.RuleUid.GetValueOrDefault() == promotion.PromotionRule.Uid).ToList();
            if (matchedRules.Count <= 0)
            {
                return ((PromotionDSLRule)discountRule).calculate(context, result, promotion, null, doCal);
            }

            bool calculateResult = false;
            for (int i = 0; i <= matchedRules.Count - 1; i++)
            {
                ExpectedMatchedRuleItem matchedRuleItem = matchedRules[i];
                ExpectedMatchingRuleItem expectedRuleItem = matchedRuleItem.ExpectedRuleItem;
                if (((PromotionDSLRule)discountRule).calculate(context, result, promotion, expectedRuleItem, doCal))
                {
                    calculateResult = true;
                }
            }

            return calculateResult;
        }

        private bool calculateDefaultPromotions(DiscountResult result, bool doCal = true)
        {
            // Runs every configuration in list order with no expected item, and tries all of them
            // even after one succeeds.
            bool calculateResult = false;
            foreach (var promotion in promotions)
            {
                if (((PromotionDSLRule)discountRule).calculate(context, result, promotion, null, doCal))
                {
                    calculateResult = true;
                }
            }

            return calculateResult;
        }

        // 应先处理期望满足促销规则,期望促销规则应按顺序逐个匹配,匹配过后直接移除掉促销规则
        // 如期望3xA,>=4xB,结果应为3xA->A/4xB->B
        private bool calculateExpectedPromotions(DiscountResult result, bool doCal = true)
        {
            // Each selected match is used by at most one configuration: the first in list order
            // whose Uid equals the match's RuleUid. A null RuleUid never equals a Uid here, so
            // such matches stay unused. Example: matches [m1 uid 7, m2 uid 9, m3 uid 7] and
            // configurations [P7, P9]; P7 runs with m1 and m3, P9 with m2, and the now empty list
            // ends the loop.
            var matchedRules = context.ExpectedRule.getSelectedExpectedMatch(discountRule.getDiscountModelType(), result.getExpectedMatchedRuleItemCount());
            if (matchedRules.Count <= 0)
            {
                return false;
            }

            bool calculateResult = false;
            foreach (var promotion in promotions)
            {
                for (int i = 0; i <= matchedRules.Count - 1; i++)
                {
                    ExpectedMatchedRuleItem matchedRuleItem = matchedRules[i];
                    ExpectedMatchingRuleItem expectedRuleItem = matchedRuleItem.ExpectedRuleItem;
                    if (promotion.PromotionRule.Uid == expectedRuleItem.RuleUid)
                    {
                        if (((PromotionDSLRule)discountRule).calculate(context, result, promotion, expectedRuleItem, doCal))
                        {
                            calculateResult = true;
                        }
                        // Removing the match and stepping i back keeps the next match at the same
                        // index. The removal changes the list that getSelectedExpectedMatch
                        // returned.
                        matchedRules.RemoveAt(i);
                        i--;
                    }
                }

                if (matchedRules.Count <= 0)
                {
                    break;
                }
            }

            return calculateResult;
        }

        /// <summary>
        /// Serves caller-supplied items whose discount type equals this rule's model type and whose
        /// RuleUid equals a configuration's Uid. Each served item is removed from the caller's
        /// list, so later handlers given the same list do not serve it again. The loop stops early
        /// once the list is empty.
        /// </summary>
        public override bool calculateExpected(DiscountResult result, IList<ExpectedMatchingRuleItem> items, bool doCal = true)
        {
            if (promotions.Count <= 0)
            {
                return false;
            }

            bool calculateResult = false;
            foreach (var promotion in promotions)
            {
                for (int j = 0; j <= items.Count - 1; j++)
                {
                    ExpectedMatchingRuleItem item = items[j];
                    if (discountRule.getDiscountModelType() == item.DiscountType && item.RuleUid == promotion.PromotionRule.Uid)
                    {
                        if (((PromotionDSLRule)discountRule).calculate(context, result, promotion, item, doCal))
                        {
                            calculateResult = true;
                        }
                        items.RemoveAt(j);
                        j--;
                    }
                }

                if (items.Count <= 0)
                {
                    break;
                }
            }

            return calculateResult;
        }
    }

    /// <summary>
    /// 单个促销规则的折扣处理器
    /// </summary>
    public class PromotionRuleDiscountHandler : DiscountHandler
    {
        /// <summary>
        /// 促销规则Uid
        /// </summary>
        private long promotionUid;

        /// <summary>
        /// Reset to null on every setup and filled only when a configuration with this Uid survives
        /// the filters, so a handler whose configuration was filtered out does nothing.
        /// </summary>
        private PromotionRuleConfiguration promotion;

        /// <summary>
        /// 促销规则Uid
        /// </summary>
        public long PromotionUid
        {
            get
            {
                return promotionUid;
            }

            set
            {
                promotionUid = value;
            }
        }

        public PromotionRuleConfiguration Promotion
        {
            get
            {
                return promotion;
            }

            set
            {
                promotion = value;
            }
        }

        public PromotionRuleDiscountHandler(DiscountContext context, DiscountRule discountRule)
            : base(context, discountRule)
        {

        }

        public override bool calculate(DiscountResult result, bool doCal = true)
        {
            if (promotion == null)
            {
                return false;
            }

            // Matches the same way as the promotion-type handler's single-configuration calculate,
            // reading a null RuleUid as 0. It runs one plain calculation when nothing matches,
            // otherwise one calculation per match.
            var matchedRules = context.ExpectedRule.getSelectedExpectedMatch(discountRule.getDiscountModelType(), result.getExpectedMatchedRuleItemCount())
                .Where(i => i.ExpectedRuleItem.RuleUid.GetValueOrDefault() == promotion.PromotionRule.Uid).ToList();
            if (matchedRules.Count <= 0)
            {
                return ((PromotionDSLRule)discountRule).calculate(context, result, promotion, null, doCal);
            }

            bool calculateResult = false;
            for (int i = 0; i <= matchedRules.Count - 1; i++)
            {
                ExpectedMatchedRuleItem matchedRuleItem = matchedRules[i];
                ExpectedMatchingRuleItem expectedRuleItem = matchedRuleItem.ExpectedRuleItem;
                if (((PromotionDSLRule)discountRule).calculate(context, result, promotion, expectedRuleItem, doCal))
                {
                    calculateResult = true;
                }
            }

            return calculateResult;
        }

        public override bool calculateExpected(DiscountResult result, IList<ExpectedMatchingRuleItem> items, bool doCal = true)
        {
            if (promotion == null)
            {
                return false;
            }

            bool calculateResult = false;
            // Unlike the promotion-type variant, this scans the whole list without stopping early.
            // It still removes each served item from the caller's list.
            for (int j = 0; j <= items.Count - 1; j++)
            {
                var expectedRuleItem = items[j];
                if (discountRule.getDiscountModelType() == expectedRuleItem.DiscountType && expectedRuleItem.RuleUid == promotion.PromotionRule.Uid)
                {
                    if (((PromotionDSLRule)discountRule).calculate(context, result, promotion, expectedRuleItem, doCal))
                    {
                        calculateResult = true;
                    }
                    items.RemoveAt(j);
                    j--;
                }
            }

            return calculateResult;
        }
    }

    /// <summary>
    /// 折扣处理器 
    /// </summary>
    public class SingleDiscountHandler : DiscountHandler
    {
        public SingleDiscountHandler(DiscountContext context
            , DiscountRule discountRule)
            : base(context, discountRule)
        {
        }

        public override bool calculate(DiscountResult result, bool doCal = true)
        {

            // Delegates the whole calculation to the SingleDiscountRule; no configurations or
            // expected items are involved.
            return ((SingleDiscountRule)discountRule).calculate(context, result, doCal);
        }

        public override bool calculateExpected(DiscountResult result, IList<ExpectedMatchingRuleItem> items, bool doCal = true)
        {
            var calculateResult = false;
            // Matches items by discount type only, with no Uid check, and runs the full rule once
            // per matching item. Example: items [X type T, Y type U, Z type T] with a rule of type
            // T calculate twice and leave [Y] in the caller's list.
            for (int j = 0; j <= items.Count - 1; j++)
            {
                var item = items[j];
                if (discountRule.getDiscountModelType() == item.DiscountType)
                {
                    if (((SingleDiscountRule)discountRule).calculate(context, result, doCal))
                    {
                        calculateResult = true;
                    }
                    items.RemoveAt(j);
                    j--;
                }
            }

            return calculateResult;
        }
    }

    /// <summary>
    /// 折扣处理器抽象类
    /// </summary>
    public abstract class DiscountHandler
    {
        protected DiscountContext context;
        protected DiscountRule discountRule;

        /// <summary>
        /// doCal is passed unchanged to the rule. The result is true if any rule calculation made
        /// for this handler returned true.
        /// </summary>
        public abstract bool calculate(DiscountResult result, bool doCal = true);
        public abstract bool calculateExpected(DiscountResult result, IList<ExpectedMatchingRuleItem> items, bool doCal = true);

        public DiscountHandler(DiscountContext context, DiscountRule discountRule)
        {
            this.context = context;
            this.discountRule = discountRule;
        }

        public DiscountContext Context
        {
            get
            {
                return context;
            }
        }

        public DiscountRule DiscountRule
        {
            get
            {
                return discountRule;
            }

            // Subclasses cast whatever rule is set here, so a replacement must be the rule type
            // the subclass expects, or calculate throws InvalidCastException.
            set
            {
                discountRule = value;
            }
        }
    }


}
