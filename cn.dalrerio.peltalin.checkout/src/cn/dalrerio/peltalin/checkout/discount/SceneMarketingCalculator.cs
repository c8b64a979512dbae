/*
 * Finds the whole-order marketing rules that apply to a checkout and the basket items each one
 * covers. A single shared instance loads the rules for the discount day and drops those outside
 * their schedule, those blocked by used coupons and those whose payment methods do not match. Each
 * remaining rule is paired with the basket items chosen by SceneMarketingProductSelectionFilter.
 * Rules that select no items are left out, so the result can be empty.
 */
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.discount.rule.promotion;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;
using System.Collections.Generic;
using System.Linq;

namespace cn.dalrerio.peltalin.checkout.discount
{
    /// <summary>
    /// 整单活动折扣计算
    /// </summary>
    public class SceneMarketingCalculator
    {
        private static SceneMarketingCalculator instance = new SceneMarketingCalculator();
        private SceneMarketingCalculator()
        {
        }

        public static SceneMarketingCalculator Instance
        {
            get
            {
                return instance;
            }
        }

        public virtual SceneMarketingRuleMatchResult calculate(SceneMarketingRuleContext context)
        {
            var result = new SceneMarketingRuleMatchResult();
            // The rules are copied into a new list, so removing entries below does not change the
            // list returned by the provider.
            var sceneMarketingRules = new List<SceneMarketingRule>(DataProviderManager.DataProvider.getSceneMarketingRules(context.DiscountDate.Date, context.UserId));
            // Walking backwards lets RemoveAt drop a rule without shifting the indices still to be
            // visited.
            for(var i = sceneMarketingRules.Count - 1; i >= 0; --i)
            {
                var sceneMarketingRule = sceneMarketingRules[i];
                // 过滤时段内可用的
                if (!PromotionUtils.canUseRuleAtTheTime(
                    context.DiscountDate,
                    sceneMarketingRule.CronExpression,
                    sceneMarketingRule.ExcludeDateTime))
                {
                    sceneMarketingRules.RemoveAt(i);
                    continue;
                }
                // 过滤卡券能与此条规则一起使用
                if (!canUseSceneMarketingRuleAtCoupon(context, sceneMarketingRule))
                {
                    sceneMarketingRules.RemoveAt(i);
                    continue;
                }
                // 过滤支付方式能使用此条规则
                if (!canUseSceneMarketingRuleAtPayment(context, sceneMarketingRule))
                {
                    sceneMarketingRules.RemoveAt(i);
                    continue;
                }
            }
            // 若没有规则可用，则返回没有执行任何方案
            if (0 >= sceneMarketingRules.Count)
            {
                return result;
            }

            // Result items keep the provider's rule order, one entry per rule that selected at
            // least one item.
            foreach(var rule in sceneMarketingRules) {
                var discountBasketItems = SceneMarketingProductSelectionFilter.filter(context.BasketItems, rule);
                if (discountBasketItems.Count > 0) {
                    var item = new SceneMarketingRuleMatchResult.SceneMarketingRuleMatchResultItem();
                    item.BasketItems = discountBasketItems;
                    item.SceneMarketingRule = rule;
                    result.Items.Add(item);
                }
            }
            return result;
        }


        /// <summary>
        /// 整单活动是否可用支付方式
        /// </summary>
        private bool canUseSceneMarketingRuleAtPayment(SceneMarketingRuleContext context, SceneMarketingRule sceneMarketingRule)
        {
            // An empty or null code list allows any payment. Otherwise the rule applies when any
            // payment in the context uses a listed code: "1,3" matches payments with codes 2 and
            // 3.
            if (sceneMarketingRule.PayMethodCode == null || sceneMarketingRule.PayMethodCode.Length == 0)
            {
                return true;
            }

            var payMehtodCodes = sceneMarketingRule.PayMethodCode.Split(',').Select(i => int.Parse(i)).ToList();
            foreach(var paymethod in context.Paymethods) {
                if (payMehtodCodes.Contains(paymethod.Code)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 整单活动是否能与卡券一起使用
        /// </summary>
        private bool canUseSceneMarketingRuleAtCoupon(SceneMarketingRuleContext context, SceneMarketingRule sceneMarketingRule)
        {
            // A CouponNotAllow of null or 0 allows coupons. Any other value allows the rule only
            // when no coupon code was used.
            if (sceneMarketingRule.CouponNotAllow.GetValueOrDefault() == 0)
            {
                return true;
            }

            if (null == context.UsedCouponCodes || context.UsedCouponCodes.Count <= 0)
            {
                return true;
            }

            return false;
        }
    }
}
