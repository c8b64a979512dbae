/*
 * Groups the discount handlers of one checkout calculation into three ordered lists and prepares
 * the promotion handlers among them before they run. init builds the stacking filter and the item
 * sort calculator from the context. The handler lists must be set through their properties before
 * getDiscountHandlers or the promotion setup runs. On first use, the promotion rules of the
 * adjustable handlers are collected and each rule's configurations are queried once, and both
 * results are cached on the instance. initNormalPromotionHandlers and initChoosePromotionHandlers
 * turn those cached configurations into filtered, sorted lists per rule and hand them to the
 * handlers, with single-rule handlers claiming their own configuration first. A separate
 * dictionary keeps at most one promotion reason per rule Uid and can be swapped out as a whole.
 */
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.discount.rule;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.domain;
using System.Linq;
using cn.dalrerio.peltalin.checkout.discount.rule.promotion;
using System.Collections.Generic;
using System;

namespace cn.dalrerio.peltalin.checkout.discount.handler
{
    public class DiscountHandlerContext
    {
        /// <summary>
        /// All three lists start null and must be assigned before getDiscountHandlers or the
        /// promotion setup methods run, because those methods enumerate them directly.
        /// </summary>
        private List<DiscountHandler> beforeAdjustableHandlers = null;
        private List<DiscountHandler> adjustableHandlers = null;
        private List<DiscountHandler> afterAdjustableHandlers = null;


        // 促销是否满足叠加条件的规则筛选器
        private PromotionStackableRuleFilter ruleFilter;

        //　商品的排序计算器
        private BasketItemSortCalculator sortCalculator;

        /// <summary>
        /// Must run before RuleFilter or SortCalculator is read, since both return null until then.
        /// The filter is built from this context's basket items, so a different context needs
        /// another call.
        /// </summary>
        public void init(DiscountContext context)
        {
            // 初始化 ruleFilter
            ruleFilter = new PromotionStackableRuleFilter(context, context.Basket.BasketItems);

            // 初始化 sortCalculator
            sortCalculator = new BasketItemSortCalculator(context);
        }

        /// <summary>
        /// Swaps in a new reason dictionary and returns the previous one, so calling again with the
        /// returned dictionary restores the earlier set. Every later add, remove and get works on
        /// whichever dictionary is current.
        /// </summary>
        public Dictionary<String, PromotionReason> resetPromotionReasons(Dictionary<String, PromotionReason> newPromotionReasonDict)
        {
            Dictionary<String, PromotionReason> result = promotionReasonDict;
            promotionReasonDict = newPromotionReasonDict;
            return result;
        }

        /// <summary>
        /// Records the reason only when the result has not yet counted its configuration. A
        /// configuration whose count is already above 0 gets no new reason.
        /// </summary>
        public void addPromotionReason(DiscountResult result, PromotionReason tgPromotionReason)
        {
            if (result.getPromotionCount(tgPromotionReason.Configuration) > 0)
            {
                return;
            }

            addPromotionReason(tgPromotionReason);
        }

        /// <summary>
        /// The first reason per rule wins: if one is already stored under the same rule Uid, the
        /// new reason is dropped rather than replacing it.
        /// </summary>
        public void addPromotionReason(PromotionReason tgPromotionReason)
        {
            String promotionRuleUid = getPromotionReasonKey(tgPromotionReason.Configuration.PromotionRule);
            PromotionReason promotionReasonItem = null;
            if (promotionReasonDict.TryGetValue(promotionRuleUid, out promotionReasonItem))
            {
                return;
            }

            promotionReasonDict[promotionRuleUid] = tgPromotionReason;
        }

        /// <summary>
        /// Removes whatever reason is stored under the same rule Uid, even if it is a different
        /// instance from the one passed. Nothing happens when no reason is stored.
        /// </summary>
        public void removePromotionReason(PromotionReason tgPromotionReason)
        {
            String promotionRuleUid = getPromotionReasonKey(tgPromotionReason.Configuration.PromotionRule);
            PromotionReason promotionReasonItem = null;
            if (!promotionReasonDict.TryGetValue(promotionRuleUid, out promotionReasonItem))
            {
                return;
            }

            promotionReasonDict.Remove(promotionRuleUid);
        }

        /// <summary>
        /// Returns null when no reason has been recorded for this rule.
        /// </summary>
        public PromotionReason getPromotionReason(PromotionRule promotionRule)
        {
            String promotionRuleUid = getPromotionReasonKey(promotionRule);
            PromotionReason tgPromotionReason = null;
            if (!promotionReasonDict.TryGetValue(promotionRuleUid, out tgPromotionReason))
            {
                return null;
            }

            return tgPromotionReason;
        }

        /// <summary>
        /// The key is the rule Uid as a decimal string, so all configurations of one rule share a
        /// single reason slot; for example, Uid 1024 maps to "1024".
        /// </summary>
        private String getPromotionReasonKey(PromotionRule promotionRule)
        {
            return promotionRule.Uid.ToString();
        }

        /**
         * 规则筛选器
         * @return
         */
        public PromotionStackableRuleFilter RuleFilter
        {
            get { return ruleFilter; }
        }

        /**
         * 商品排序计算器
         * @return
         */
        public BasketItemSortCalculator SortCalculator
        {
            get { return sortCalculator; }
        }

        /// <summary>
        /// A null model type returns every handler in before, adjustable, after order. Otherwise
        /// only handlers whose rule reports the given type are returned, still grouped in that
        /// order. The returned list is new, so changing it leaves the stored groups alone.
        /// </summary>
        public List<DiscountHandler> getDiscountHandlers(DiscountModelType? discountModelType)
        {
            List<DiscountHandler> result = new List<DiscountHandler>();
            if (discountModelType == null)
            {
                result.AddRange(beforeAdjustableHandlers);
                result.AddRange(adjustableHandlers);
                result.AddRange(afterAdjustableHandlers);
            }
            else
            {
                // 促销折扣应在找赠折扣执行前执行
                addDiscountHandlers(beforeAdjustableHandlers, discountModelType, result);
                addDiscountHandlers(adjustableHandlers, discountModelType, result);
                addDiscountHandlers(afterAdjustableHandlers, discountModelType, result);
            }
            return result;
        }

        /// <summary>
        /// Keeps the order within the group. A rule reporting a null model type never matches here,
        /// because this path is only reached with a non-null type.
        /// </summary>
        private void addDiscountHandlers(List<DiscountHandler> handlers, DiscountModelType? discountModelType, List<DiscountHandler> result)
        {
            foreach (DiscountHandler handler in handlers)
            {
                if (handler.DiscountRule.getDiscountModelType() == discountModelType)
                {
                    result.Add(handler);
                }
            }
        }

        /// <summary>
        /// Built on first use and never rebuilt, so handlers put into the adjustable group
        /// afterwards are not seen by the promotion setup.
        /// </summary>
        private List<PromotionDSLRule> promotionRules;

        /// <summary>
        /// Collects, in handler order, the rules of adjustable handlers that are promotion-rule or
        /// promotion-type handlers. A rule held by several such handlers appears once per handler.
        /// </summary>
        private List<PromotionDSLRule> getPromotionRules()
        {
            if (promotionRules != null)
            {
                return promotionRules;
            }

            promotionRules = new List<PromotionDSLRule>();
            foreach (DiscountHandler handler in adjustableHandlers)
            {
                if (handler is PromotionRuleDiscountHandler || handler is PromotionTypeDiscountHandler)
                {
                    // The cast requires every such handler to hold a PromotionDSLRule; any other
                    // rule type throws InvalidCastException here.
                    PromotionDSLRule tgRule = (PromotionDSLRule)handler.DiscountRule;
                    promotionRules.Add(tgRule);
                }
            }

            return promotionRules;
        }

        private Dictionary<PromotionDSLRule, List<PromotionRuleConfiguration>> basePromotionDict;

        /// <summary>
        /// Queries each rule's configurations once and caches the lists for both setup paths. The
        /// stop flag is checked before every query, and the StopCalculateException it raises
        /// abandons the setup.
        /// </summary>
        private Dictionary<PromotionDSLRule, List<PromotionRuleConfiguration>> getBasePromotions(DiscountContext context)
        {
            if (basePromotionDict != null)
            {
                return basePromotionDict;
            }

            basePromotionDict = new Dictionary<PromotionDSLRule, List<PromotionRuleConfiguration>>();
            var promotionRules = getPromotionRules();
            foreach (PromotionDSLRule promotionRule in promotionRules)
            {
                if (context.IsStopCalculate)
                {
                    throw new StopCalculateException();
                }

                basePromotionDict[promotionRule] = promotionRule.queryPromotions(context);
            }

            return basePromotionDict;
        }

        public void initNormalPromotionHandlers(DiscountContext context)
        {
            var promotionRules = getPromotionRules();
            var basePromotionDict = getBasePromotions(context);
            var resultDict = new Dictionary<PromotionDSLRule, List<PromotionRuleConfiguration>>();
            foreach (PromotionDSLRule promotionRule in promotionRules)
            {
                if (context.IsStopCalculate)
                {
                    throw new StopCalculateException();
                }

                // A rule whose query returned null or an empty list gets no entry in the result.
                // Its single-rule handlers then stay without a promotion, and its type handlers
                // receive an empty list.
                var unitPromotions = basePromotionDict[promotionRule];
                if (unitPromotions == null || unitPromotions.Count <= 0)
                {
                    continue;
                }

                // Works on a copy so the cached base list stays intact for later calls. Sorting
                // comes last, so it only orders the configurations that survived both filters.
                var items = new List<PromotionRuleConfiguration>(unitPromotions);

                // 子类必须实现的过滤
                promotionRule.filterPromotions(context, items);

                // 临时订单相关
                promotionRule.filterPromotionsWithBasket(context, items);

                promotionRule.sortPromotions(context, items);

                resultDict[promotionRule] = items;
            }

            initPromotionHandlers(resultDict);
        }

        /// <summary>
        /// Per-rule lists after the fixed validity filters. They are built on the first
        /// initChoosePromotionHandlers call and reused by every later call, whatever
        /// filterExpectedRule is.
        /// </summary>
        private Dictionary<PromotionDSLRule, List<PromotionRuleConfiguration>> chooseBasePromotionDict;

        public void initChoosePromotionHandlers(DiscountContext context, bool filterExpectedRule)
        {
            // Unlike the normal path, this path uses the fixed validity checks instead of
            // filterPromotions, then the basket filter and the sort. The stop flag is checked once
            // per rule.
            if (chooseBasePromotionDict == null)
            {
                chooseBasePromotionDict = new Dictionary<PromotionDSLRule, List<PromotionRuleConfiguration>>();
                var promotionRules = getPromotionRules();
                var basePromotionDict = getBasePromotions(context);
                foreach (PromotionDSLRule promotionRule in promotionRules)
                {
                    if (context.IsStopCalculate)
                    {
                        throw new StopCalculateException();
                    }
                    var unitPromotions = basePromotionDict[promotionRule];
                    if (unitPromotions == null || unitPromotions.Count <= 0)
                    {
                        continue;
                    }

                    var items = new List<PromotionRuleConfiguration>(unitPromotions);

                    // 有效时间条件筛选促销
                    promotionRule.excludeInvalidPromotionRuleConfigurationsByDateTimeValidation(context, items);

                    // 优惠券筛选满足条件的促销
                    promotionRule.excludeInvalidPromotionRuleConfigurationsByCouponValidation(context, items);

                    // 顾客条件筛选促销
                    promotionRule.excludeInvalidPromotionRuleConfigurationsByCustomerValidation(context, items);

                    // 购物卡条件筛选促销
                    promotionRule.excludeInvalidPromotionRuleConfigurationsByShoppingCardValidation(context, items);

                    // 顾客优惠卡条件筛选促销
                    promotionRule.excludeInvalidPromotionRuleConfigurationsByCustomerPrivilegeCardValidation(context, items);

                    // 支付方式条件筛选促销
                    promotionRule.excludeInvalidPromotionRuleConfigurationsByPaymethodValidation(context, items);

                    // 营业模式
                    promotionRule.excludeInvalidPromotionRuleConfigurationsByModeValidation(context, items);

                    promotionRule.filterPromotionsWithBasket(context, items);
                    promotionRule.sortPromotions(context, items);
                    chooseBasePromotionDict[promotionRule] = items;
                }
            }

            var resultDict = new Dictionary<PromotionDSLRule, List<PromotionRuleConfiguration>>();
            foreach (var item in chooseBasePromotionDict)
            {
                // A fresh copy per call keeps the cached lists free of the optional expected-rule
                // filtering and of the removals done in initPromotionHandlers.
                var items = new List<PromotionRuleConfiguration>(item.Value);
                if (filterExpectedRule)
                {
                    item.Key.excludeInvalidPromotionRuleConfigurationsBySkippingMatchingPromotionRuleUids(context, items);
                }
                resultDict[item.Key] = items;
            }

            initPromotionHandlers(resultDict);
        }

        /// <summary>
        /// Hands each rule's list to its handlers. A single-rule handler is cleared first, then
        /// takes the configuration whose rule Uid equals its PromotionUid, searching from the end
        /// of the sorted list. If none is found it stays null, and its calculate returns false. A
        /// promotion-type handler receives the list object itself, or an empty list when its rule
        /// has no entry.
        /// </summary>
        private void initPromotionHandlers(Dictionary<PromotionDSLRule, List<PromotionRuleConfiguration>> resultDict)
        {
            var matchedUids = new List<long>();
            foreach (DiscountHandler d in adjustableHandlers)
            {
                if (d is PromotionRuleDiscountHandler)
                {
                    PromotionRuleDiscountHandler castDiscountHandler = (PromotionRuleDiscountHandler)d;
                    castDiscountHandler.Promotion = null;

                    List<PromotionRuleConfiguration> items = null;
                    if (!resultDict.TryGetValue((PromotionDSLRule)castDiscountHandler.DiscountRule, out items))
                    {
                        continue;
                    }

                    for (int j = items.Count - 1; j >= 0; j--)
                    {
                        var item = items[j];
                        if (castDiscountHandler.PromotionUid == item.PromotionRule.Uid)
                        {
                            castDiscountHandler.Promotion = item;
                            matchedUids.Add(item.PromotionRule.Uid);
                            break;
                        }
                    }
                }
                else if (d is PromotionTypeDiscountHandler)
                {
                    PromotionTypeDiscountHandler castDiscountHandler = (PromotionTypeDiscountHandler)d;

                    List<PromotionRuleConfiguration> items = null;
                    if (resultDict.TryGetValue((PromotionDSLRule)castDiscountHandler.DiscountRule, out items))
                    {
                        castDiscountHandler.Promotions = items;
                    }
                    else
                    {
                        castDiscountHandler.Promotions = new List<PromotionRuleConfiguration>(0);
                    }
                }
            }

            // Type handlers hold these same list objects, so removing here takes every Uid claimed
            // by a single-rule handler out of all type handlers' lists. For example, [A uid 1, B
            // uid 2, C uid 3] with a single-rule handler for uid 2 leaves type handlers with [A,
            // C].
            foreach (var item in resultDict)
            {
                // Walks backwards so that RemoveAt does not shift items still to be checked.
                for (int i = item.Value.Count - 1; i >= 0; i--)
                {
                    var tgItem = item.Value[i];
                    if (matchedUids.Contains(tgItem.PromotionRule.Uid))
                    {
                        item.Value.RemoveAt(i);
                    }
                }
            }
        }

        public List<DiscountHandler> BeforeAdjustableHandlers
        {
            get
            {
                return beforeAdjustableHandlers;
            }

            set
            {
                beforeAdjustableHandlers = value;
            }
        }

        public List<DiscountHandler> AdjustableHandlers
        {
            get
            {
                return adjustableHandlers;
            }

            set
            {
                adjustableHandlers = value;
            }
        }

        public List<DiscountHandler> AfterAdjustableHandlers
        {
            get
            {
                return afterAdjustableHandlers;
            }

            set
            {
                afterAdjustableHandlers = value;
            }
        }

        /// <summary>
        /// Starts empty, and resetPromotionReasons can replace it. Every lookup uses it directly,
        /// so a null replacement would make later calls throw.
        /// </summary>
        private Dictionary<String, PromotionReason> promotionReasonDict = new Dictionary<String, PromotionReason>();
    }
}
