/*
 * Works out, for a checkout basket, which promotion rules a set of selected expected rule items
 * can combine into, and which rules currently take effect. getCombineExpectedRules binds each
 * selected expected item to the adjustable handler that can compute it. It then searches the binds
 * depth-first: at each bind the rule is either skipped or applied a chosen number of times,
 * limited by a match count, by cash coupons or by coupons, and each non-empty path is recorded as
 * a CombineResult with its totals. setEffectDiscountRules and getEnableDiscountRules compute a
 * default result, mark the items it contains, then test each remaining item on its own to set its
 * Effect flag. State lives in the DiscountContext and a per-call cursor; the search changes
 * credentials, match counts and basket copies and restores them on the way back out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cn.dalrerio.peltalin.checkout.discount.handler;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.discount.rule;
using cn.dalrerio.peltalin.checkout.discount.rule.promotion;
using cn.dalrerio.peltalin.checkout.util;

namespace cn.dalrerio.peltalin.checkout.discount
{
    /// <summary>
    /// A single shared instance is reached through Instance. It keeps no fields of its own, so each
    /// call's state sits in the passed context and, for the combination search, in a
    /// CombineExpectedRuleCursor.
    /// </summary>
    public class DiscountSelector
    {
        /// <summary>
        /// Holds the search state for one getCombineExpectedRules call and is passed down every
        /// recursive step. The context and result are shared by all branches. Each branch saves the
        /// bind index, the combination list and the result's basket items before changing them, and
        /// puts them back afterwards.
        /// </summary>
        private class CombineExpectedRuleCursor
        {
            private DiscountContext context;
            /// <summary>
            /// One result object is reused by every branch; only its DiscountBasketItems are
            /// swapped per branch, with deep copies.
            /// </summary>
            private DiscountResult result;

            /// <summary>
            /// Binds are kept in handler order; the search visits them by index, one recursion
            /// level per bind.
            /// </summary>
            private IList<ExpectedRuleBind> expectedRuleBinds;

            /// <summary>
            /// Filled only when a path reaches the last bind, in the order paths finish.
            /// </summary>
            private List<CombineResult> combineResults = new List<CombineResult>();

            /// <summary>
            /// Index into expectedRuleBinds of the bind being decided at the current recursion
            /// level.
            /// </summary>
            private int expectedRuleBindCursor = 0;

            /// <summary>
            /// Holds the expected items chosen on the current path. An item applied n times appears
            /// n times: with bind A applied twice and B once, the list is A, A, B.
            /// </summary>
            private List<ExpectedMatchingRuleItem> combineRuleCursor = new List<ExpectedMatchingRuleItem>();

            public CombineExpectedRuleCursor(DiscountContext context, DiscountResult result, IList<ExpectedRuleBind> expectedRuleBinds)
            {
                this.context = context;
                this.result = result;
                this.expectedRuleBinds = expectedRuleBinds;
            }
            public int ExpectedRuleBindCursor
            {
                get { return expectedRuleBindCursor; }
                set { expectedRuleBindCursor = value; }
            }
            public List<ExpectedMatchingRuleItem> CombineRuleCursor
            {
                get { return combineRuleCursor; }
                set { combineRuleCursor = value; }
            }

            public List<CombineResult> CombineResults
            {
                get { return combineResults; }
                set { combineResults = value; }
            }

            public IList<ExpectedRuleBind> ExpectedRuleBinds
            {
                get { return expectedRuleBinds; }
                set { expectedRuleBinds = value; }
            }

            public DiscountResult Result
            {
                get { return result; }
                set { result = value; }
            }

            public DiscountContext Context
            {
                get { return context; }
                set { context = value; }
            }

        }

        /// <summary>
        /// Pairs a selected expected item with the discount rule of the handler that matched it.
        /// Promotion is null when that handler was a single-discount handler and holds the matched
        /// promotion configuration otherwise.
        /// </summary>
        private class ExpectedRuleBind
        {
            private ExpectedMatchingRuleItem expectRuleItem;

            private DiscountRule discountRule;

            private PromotionRuleConfiguration promotion;

            public ExpectedRuleBind(ExpectedMatchingRuleItem expectRuleItem, DiscountRule discountRule, PromotionRuleConfiguration promotion)
            {
                this.expectRuleItem = expectRuleItem;
                this.discountRule = discountRule;
                this.promotion = promotion;
            }

            public ExpectedMatchingRuleItem ExpectRuleItem
            {
                get { return expectRuleItem; }
                set { expectRuleItem = value; }
            }

            public DiscountRule DiscountRule
            {
                get { return discountRule; }
                set { discountRule = value; }
            }

            public PromotionRuleConfiguration Promotion
            {
                get { return promotion; }
                set { promotion = value; }
            }
        }

        /// <summary>
        /// Created once when the class is initialised; the private constructor keeps this the only
        /// instance.
        /// </summary>
        private static DiscountSelector instance = new DiscountSelector();

        private DiscountSelector()
        {
        }

        public static DiscountSelector Instance
        {
            get { return instance; }
        }


        //计算所有促销预案
        public virtual List<CombineResult> getCombineExpectedRules(DiscountContext context)
        {
            // Returns one CombineResult per non-empty combination found. An empty basket, a rule
            // with no expected items, or no item that binds to a handler each give an empty list.
            if (context.Basket.BasketItems.Count == 0)
            {
                return new List<CombineResult>();
            }
            // This counts every expected item, selected or not; unselected ones are filtered out
            // later in getSelectSortExpectItems.
            if (context.ExpectedRule.ExpectedRuleItems.Count <= 0)
            {
                return new List<CombineResult>();
            }

            context.HandlerContext = DiscountRegistrator.Instance.initDiscountHandlerContext(context);
            // Initialised with true before binding, because getSelectSortExpectItems reads
            // AdjustableHandlers from this handler context.
            context.HandlerContext.initChoosePromotionHandlers(context, true);
            // This one result object is carried through the whole search, so the rule calculations
            // of all branches are made against it.
            DiscountResult result = new DiscountResult(context);

            //需调整的促销预案项列表
            IList<ExpectedRuleBind> expectRuleBinds = getSelectSortExpectItems(context, result);

            if (expectRuleBinds.Count <= 0)
            {
                return new List<CombineResult>();
            }

            CombineExpectedRuleCursor cursor = new CombineExpectedRuleCursor(context, result, expectRuleBinds);
            // Starts the search at bind index 0; the results build up in cursor.CombineResults as
            // a side effect.
            loopCombineExpectedRule(cursor);
            return cursor.CombineResults;
        }

        //计算促销预案
        private bool doCalculateRule(DiscountContext context, DiscountResult result, ExpectedRuleBind expectedRuleBind)
        {
            // Runs the bound rule once against the result, with the last argument true, and
            // returns whether it took effect. Single-discount rules get only the context and
            // result. DSL promotion rules also get the bound promotion and the expected item,
            // which is the same object whose MatchCount loopCombineExpectedRuleTimeLimit lowers.
            // Any other rule type gives false without calculating.
            DiscountRule discountRule = expectedRuleBind.DiscountRule;
            if (discountRule is SingleDiscountRule) //组合单一整单促销
            {
                SingleDiscountRule singleDiscountRule = (SingleDiscountRule)discountRule;
                return singleDiscountRule.calculate(context, result, true);
            }
            else if (discountRule is PromotionDSLRule) // 组合方案或组合促销
            {
                PromotionDSLRule promotionDSLRule = (PromotionDSLRule)discountRule;
                return promotionDSLRule.calculate(context, result, expectedRuleBind.Promotion, expectedRuleBind.ExpectRuleItem, true);
            }
            return false;
        }

        //循环预案计算
        private void loopCombineExpectedRule(CombineExpectedRuleCursor cursor)
        {

            // Decides the bind at the current index. It saves the index, combination list and
            // basket items, works on copies, and if the rule takes effect explores the applied
            // branches through loopCombineExpectedRuleLimit. It then restores the saved state and
            // explores the branch where this bind is not applied (times 0). With two binds A and
            // B, each applied at most once, the paths are A+B, A, B and the empty path, which
            // handleCombineExpectedRule drops.
            ExpectedRuleBind expectedRuleBind = cursor.ExpectedRuleBinds[cursor.ExpectedRuleBindCursor]; //根据游标获得当前促销规则
            int orgExpectedRuleBindCursor = cursor.ExpectedRuleBindCursor;
            List<ExpectedMatchingRuleItem> orgCombineRuleCursor = cursor.CombineRuleCursor;
            IList<BasketItem> orgDiscountBasketItems = cursor.Result.DiscountBasketItems;

            // The copies are needed because deeper levels append to the list and the calculation
            // works on basket items; without them the skip branch below would inherit this
            // branch's changes.
            cursor.CombineRuleCursor = new List<ExpectedMatchingRuleItem>(orgCombineRuleCursor); //复制组合游标
            cursor.Result.DiscountBasketItems = BasketItemUtil.deepcopy(orgDiscountBasketItems); //复制商品
            
            bool effective = doCalculateRule(cursor.Context, cursor.Result, expectedRuleBind); //促销计算

            // When the rule does not take effect, only the skip branch below is explored for this
            // bind.
            if (effective) //如果当前计算成功
            {
                loopCombineExpectedRuleLimit(cursor, expectedRuleBind, orgExpectedRuleBindCursor, orgCombineRuleCursor, orgDiscountBasketItems);
            }
            
            // Only these three cursor fields are put back; the result object itself stays the same
            // instance.
            cursor.ExpectedRuleBindCursor = orgExpectedRuleBindCursor; //重置促销规则游标
            cursor.CombineRuleCursor = orgCombineRuleCursor; //重置组合游标
            cursor.Result.DiscountBasketItems = orgDiscountBasketItems; //重置商品

            //不计算的情况--------------
            handleCombineExpectedRule(cursor, expectedRuleBind, orgExpectedRuleBindCursor, 0);
            
        }


        /// <summary>
        /// Chooses how the applied branch is split. An item with a MatchCount is expanded by
        /// application count. Otherwise the matching configuration in the result decides: expand by
        /// coupon count, expand by cash-coupon count, or record a single application.
        /// </summary>
        private void loopCombineExpectedRuleLimit(CombineExpectedRuleCursor cursor, ExpectedRuleBind expectedRuleBind, int orgExpectedRuleBindCursor, List<ExpectedMatchingRuleItem> orgCombineRuleCursor, IList<BasketItem> orgDiscountBasketItems)
        {
            if (expectedRuleBind.ExpectRuleItem.MatchCount.HasValue) //次数限制
            {
                loopCombineExpectedRuleTimeLimit(cursor, expectedRuleBind, orgExpectedRuleBindCursor, orgCombineRuleCursor, orgDiscountBasketItems);
            }
            else // 方案限制
            {
                DiscountConfiguration configuration = getConfigurations(cursor, expectedRuleBind); //获得当前促销配置
                // With no matching configuration, the rule is still recorded as applied once and
                // the search moves on to the next bind.
                if (configuration == null)
                {
                    // 异常情况 ———— 未知原因配置没有
                    handleCombineExpectedRule(cursor, expectedRuleBind, orgExpectedRuleBindCursor, 1); //继续计算下一个
                    return;
                }

                // Coupon cards are checked before cash coupons, so a configuration with both open
                // is expanded only by coupons.
                if (configuration.Configuration.isOpenCouponCard()) //如果开启储值卡
                {
                    loopCombineExpectedRuleCouponLimit(cursor, expectedRuleBind, configuration, orgExpectedRuleBindCursor, orgCombineRuleCursor, orgDiscountBasketItems);
                }
                else if (configuration.Configuration.isOpenCashCoupon()) //如果开启代金券
                {
                    loopCombineExpectedRuleCashCouponLimit(cursor, expectedRuleBind, configuration, orgExpectedRuleBindCursor, orgCombineRuleCursor, orgDiscountBasketItems);
                }
                else //否则代表该方案下优惠券使用充足
                {
                    handleCombineExpectedRule(cursor, expectedRuleBind, orgExpectedRuleBindCursor, 1);
                }

            }
        }

        /// <summary>
        /// Expands the applied branch by how many cash coupons of the configuration's rule are
        /// used. The first branch reuses the calculation already made and records the full count.
        /// Then, for each smaller count down to 1, it keeps only that many matching coupons,
        /// recalculates on fresh copies and recurses. For a count of 3 the recorded applications
        /// are 3, 2 and 1, and the caller adds 0.
        /// </summary>
        private void loopCombineExpectedRuleCashCouponLimit(CombineExpectedRuleCursor cursor, ExpectedRuleBind expectedRuleBind, DiscountConfiguration configuration, int orgExpectedRuleBindCursor, List<ExpectedMatchingRuleItem> orgCombineRuleCursor, IList<BasketItem> orgDiscountBasketItems)
        {
            // The number of keys in the used cash-coupon money map is taken as the number of
            // coupons consumed.
            int maxLimitPromotionCashCouponCount = configuration.getUsedCashCouponDiscountMoneys().Keys.Count;  //获得代金券最大数量

            //最大代金券数量计算————0张代金卷时的促销计算,有可能0张代金券导致无法计算促销
            handleCombineExpectedRule(cursor, expectedRuleBind, orgExpectedRuleBindCursor, maxLimitPromotionCashCouponCount);

            // Kept so the full list can be restored after the loop; during the loop, deeper levels
            // see the reduced list.
            IList<CashCoupon> orgCashCoupons = cursor.Context.DiscountCredential.CashCoupons; //赋值一份原代金券集合

            //循环计算，每计算一次则清理一张代金券
            for (int i = maxLimitPromotionCashCouponCount - 1; i >= 1; i--)
            {
                // Counts the matching coupons kept so far. Coupons of other cash-coupon rules are
                // always kept, and matching ones beyond the first i in list order are dropped.
                // With i = 2 and matching coupons c1, c2, c3, only c1 and c2 remain.
                int keptCouponCount = 0;
                List<CashCoupon> newCashCoupons = new List<CashCoupon>();
                foreach (CashCoupon newCashCoupon in orgCashCoupons)
                {
                    if (newCashCoupon.CashCouponRule.Uid == configuration.Configuration.CashCouponRule.Uid)
                    {
                        if (keptCouponCount >= i)
                        {
                            continue;
                        }
                        keptCouponCount++;
                    }
                    newCashCoupons.Add(newCashCoupon);
                }
                cursor.Context.DiscountCredential.CashCoupons = newCashCoupons;

                cursor.CombineRuleCursor = new List<ExpectedMatchingRuleItem>(orgCombineRuleCursor); //复制组合游标
                cursor.Result.DiscountBasketItems = BasketItemUtil.deepcopy(orgDiscountBasketItems); //复制商品
                // The return value is not checked; the branch is recorded with i applications
                // whatever the outcome.
                doCalculateRule(cursor.Context, cursor.Result, expectedRuleBind); //促销计算

                // Recursing here means every later bind is explored again under this reduced
                // coupon list.
                handleCombineExpectedRule(cursor, expectedRuleBind, orgExpectedRuleBindCursor, i); //继续计算下一个
            }

            //return重置规则，不影响后续计算
            cursor.Context.DiscountCredential.CashCoupons = orgCashCoupons;
        }


        /// <summary>
        /// Does the same expansion as the cash-coupon version, for coupons matched by their
        /// PromotionCoupon uid. The full count comes from the keys of the used coupon money map.
        /// Each loop pass keeps the first i matching coupons, recalculates and records i
        /// applications, and the original coupon list is put back at the end.
        /// </summary>
        private void loopCombineExpectedRuleCouponLimit(CombineExpectedRuleCursor cursor, ExpectedRuleBind expectedRuleBind, DiscountConfiguration configuration, int orgExpectedRuleBindCursor, List<ExpectedMatchingRuleItem> orgCombineRuleCursor, IList<BasketItem> orgDiscountBasketItems)
        {
            int maxLimitPromotionCouponCount = configuration.getUsedCouponDiscountMoneys().Keys.Count;  //获得储值卡最大数量
            
            //最大储值卡规则计算————储值卡共有数量时的促销计算,因为方案使用的储值卡规则之前都已经计算过，所以不有可能0张储值卡什么导致无法计算促销
            handleCombineExpectedRule(cursor, expectedRuleBind, orgExpectedRuleBindCursor, maxLimitPromotionCouponCount);
            
            IList<Coupon> orgCoupons = cursor.Context.DiscountCredential.Coupons; //赋值一份原储值卡集合

            //循环计算，每计算一次则清理一张储值卡
            for (int i = maxLimitPromotionCouponCount - 1; i >= 1; i--)
            {
                int keptCouponCount = 0;
                List<Coupon> newCoupons = new List<Coupon>();
                foreach (Coupon newCoupon in orgCoupons)
                {
                    // Coupons bound to another promotion coupon are kept untouched; only matching
                    // ones are capped at i.
                    if (newCoupon.PromotionCoupon.Uid == configuration.Configuration.PromotionCoupon.Uid)
                    {
                        if (keptCouponCount >= i)
                        {
                            continue;
                        }
                        keptCouponCount++;
                    }
                    newCoupons.Add(newCoupon);
                }
                // Replaces the shared credential list, so the recalculation and every deeper bind
                // use the capped list until the restore below.
                cursor.Context.DiscountCredential.Coupons = newCoupons;
                
                cursor.CombineRuleCursor = new List<ExpectedMatchingRuleItem>(orgCombineRuleCursor); //复制组合游标
                cursor.Result.DiscountBasketItems = BasketItemUtil.deepcopy(orgDiscountBasketItems); //复制商品

                doCalculateRule(cursor.Context, cursor.Result, expectedRuleBind); //促销计算

                handleCombineExpectedRule(cursor, expectedRuleBind, orgExpectedRuleBindCursor, i); //继续计算下一个
            }
            //return重置规则，不影响后续计算
            cursor.Context.DiscountCredential.Coupons = orgCoupons;

        }

        /// <summary>
        /// Expands the applied branch by application count for items with a MatchCount. The matched
        /// entry in the result gives the expected count. The full count is recorded from the
        /// calculation already made, then MatchCount is lowered step by step to 1 with a
        /// recalculation each time. If the result holds no matched entry, no applied branch is
        /// recorded and only the caller's skip branch remains.
        /// </summary>
        private void loopCombineExpectedRuleTimeLimit(CombineExpectedRuleCursor cursor, ExpectedRuleBind expectedRuleBind, int orgExpectedRuleBindCursor, List<ExpectedMatchingRuleItem> orgCombineRuleCursor, IList<BasketItem> orgDiscountBasketItems)
        {
            ExpectedMatchedRuleItem containExpectedMatchRule = cursor.Result.getExpectedMatchedRuleItem(expectedRuleBind.ExpectRuleItem); //获得预期在结果中的匹配规则（例如赠品）
            if (containExpectedMatchRule == null)
            {
                return;
            }

            // With an expected count of 3, branches for 3, 2 and 1 applications are recorded.
            int expectCount = containExpectedMatchRule.ExpectedCount.Value; //获得匹配规则的预期剩余数量
            
            //最大次数上限计算————上限无限制的情况下进行计算，因为方案使用的次数规则之前都已经计算过，所以不有可能数量少于计算后的剩余数量
            handleCombineExpectedRule(cursor, expectedRuleBind, orgExpectedRuleBindCursor, expectCount);

            //循环计算，每计算一次则减少一上限
            int? orgMatchCount = expectedRuleBind.ExpectRuleItem.MatchCount; //备份上限
            // For an expected count of 1 or less the loop does not run, and only the full-count
            // branch exists.
            for (int i = expectCount - 1; i >= 1; i--)
            {
                // This writes to the shared expected item, so deeper binds see the lowered limit
                // until the restore below.
                expectedRuleBind.ExpectRuleItem.MatchCount = i;
                cursor.CombineRuleCursor = new List<ExpectedMatchingRuleItem>(orgCombineRuleCursor); //复制组合游标
                cursor.Result.DiscountBasketItems = BasketItemUtil.deepcopy(orgDiscountBasketItems); //复制商品

                doCalculateRule(cursor.Context, cursor.Result, expectedRuleBind); //促销计算

                handleCombineExpectedRule(cursor, expectedRuleBind, orgExpectedRuleBindCursor, i); //继续计算下一个

            }

            // Restored so that the caller's skip branch and later searches start from the original
            // limit.
            expectedRuleBind.ExpectRuleItem.MatchCount = orgMatchCount; //重置上限
        }

        //获得当前促销对应的优惠配置
        private DiscountConfiguration getConfigurations(CombineExpectedRuleCursor cursor, ExpectedRuleBind expectedRuleBind)
        {
            // Returns the first configuration in the result whose discount model type matches the
            // item; for rule-bound items the promotion rule uid must match too. Model-bound items
            // take the first configuration of their type. Returns null when none matches.
            List<DiscountConfiguration> discountConfigurations = cursor.Result.getPromotionRuleConfigurationCount();
            foreach (DiscountConfiguration item in discountConfigurations)
            {
                if (expectedRuleBind.ExpectRuleItem.DiscountType != item.DiscountModelType)
                {
                    continue;
                }

                if (expectedRuleBind.ExpectRuleItem.BindType == ExpectedMatchingBindType.RuleType)
                {
                    if (expectedRuleBind.ExpectRuleItem.RuleUid != item.Configuration.PromotionRule.Uid)
                    {
                        continue;
                    }
                }

                return item;
            }
            return null;
        }

        //处理组合预案循环
        private void handleCombineExpectedRule(CombineExpectedRuleCursor cursor, ExpectedRuleBind expectedRuleBind, int orgExpectedRuleBindCursor, int times)
        {
            //组合游标设置
            for (int j = times; j > 0; j--)
            {
                // Appends the bind's item times times to the current path, where 0 appends
                // nothing. It then either decides the next bind or, after the last bind, records
                // the finished path.
                cursor.CombineRuleCursor.Add(expectedRuleBind.ExpectRuleItem);
            }

            // Uses the saved index rather than the cursor's field, because an earlier call in the
            // same loop has already moved the field to the next index.
            if (orgExpectedRuleBindCursor < cursor.ExpectedRuleBinds.Count - 1)
            {
                cursor.ExpectedRuleBindCursor = orgExpectedRuleBindCursor + 1;
                loopCombineExpectedRule(cursor);
            }
            else
            {
                // A path where every bind was skipped has no items and is not recorded.
                if (cursor.CombineRuleCursor.Count > 0) //异常情况，有可能组合为空
                {
                    //计算完毕
                    DiscountService.Instance.attachAfterCalculate(cursor.Context, cursor.Result);

                    // The totals are read from the shared result at this moment, after
                    // attachAfterCalculate has run for this path.
                    CombineResult combineResult = new CombineResult();
                    combineResult.ExpectedItems = cursor.CombineRuleCursor;
                    combineResult.TotalMoney = cursor.Result.getTotalMoney(null);
                    combineResult.TotalAmountAfterDiscountAppliedWithAdditionalPrice = cursor.Result.TotalAmountAfterDiscountAppliedWithAdditionalPrice;
                    combineResult.UsedCouponDiscountMoney = cursor.Result.getUsedCouponDiscountMoney();
                    cursor.CombineResults.Add(combineResult);
                }
            }

        }

        /// <summary>
        /// Binds each selected expected item to the first adjustable handler, in handler order,
        /// that can compute it, and returns the binds in that order. Single-discount handlers take
        /// model-bound items of their model type. Promotion-rule handlers take rule-bound items of
        /// their model type whose rule uid equals their promotion's, and promotion-type handlers do
        /// the same for each of their promotions. Items matching no handler, including basket-bound
        /// ones, are left out.
        /// </summary>
        private List<ExpectedRuleBind> getSelectSortExpectItems(DiscountContext context, DiscountResult result)
        {
            List<ExpectedMatchingRuleItem> expects = context.ExpectedRule.ExpectedRuleItems.Where(i => i.Selected).ToList();
            if (expects.Count <= 0)
            {
                return new List<ExpectedRuleBind>();
            }

            List<ExpectedRuleBind> expectRuleBinds = new List<ExpectedRuleBind>();
            foreach (DiscountHandler handler in context.HandlerContext.AdjustableHandlers)
            {
                DiscountRule discountRule = handler.DiscountRule;
                if (handler is SingleDiscountHandler)
                {
                    List<ExpectedMatchingRuleItem> tmpItems = expects.Where(i => i.BindType == ExpectedMatchingBindType.ModelType && i.DiscountType == discountRule.getDiscountModelType()).ToList();
                    foreach (ExpectedMatchingRuleItem item in tmpItems)
                    {
                        expectRuleBinds.Add(new ExpectedRuleBind(item, discountRule, null));
                        // Removing a bound item keeps it from binding to a later handler, so each
                        // item appears in at most one bind.
                        expects.Remove(item);
                    }
                }
                else if (handler is PromotionRuleDiscountHandler)
                {
                    PromotionRuleDiscountHandler promotionHandler = (PromotionRuleDiscountHandler)handler;
                    // A promotion-rule handler without a promotion binds nothing.
                    if (promotionHandler.Promotion != null)
                    {
                        List<ExpectedMatchingRuleItem> tmpItems = expects.Where(i => i.BindType == ExpectedMatchingBindType.RuleType && i.DiscountType == discountRule.getDiscountModelType() && promotionHandler.Promotion.PromotionRule.Uid == i.RuleUid).ToList();
                        foreach (ExpectedMatchingRuleItem item in tmpItems)
                        {
                            expectRuleBinds.Add(new ExpectedRuleBind(item, discountRule, promotionHandler.Promotion));
                            expects.Remove(item);
                        }
                    }
                }
                else if (handler is PromotionTypeDiscountHandler)
                {
                    PromotionTypeDiscountHandler promotionHandler = (PromotionTypeDiscountHandler)handler;
                    foreach (PromotionRuleConfiguration promotion in promotionHandler.Promotions)
                    {
                        List<ExpectedMatchingRuleItem> tmpItems = expects.Where(i => i.BindType == ExpectedMatchingBindType.RuleType && i.DiscountType == discountRule.getDiscountModelType() && promotion.PromotionRule.Uid == i.RuleUid).ToList();
                        foreach (ExpectedMatchingRuleItem item in tmpItems)
                        {
                            expectRuleBinds.Add(new ExpectedRuleBind(item, discountRule, promotion));
                            expects.Remove(item);
                        }
                    }
                }
            }

            // The order here fixes the recursion order of the search and the order of items within
            // each combination.
            return expectRuleBinds;
        }

        //计算出当前所有可用的促销预案
        //计算时排除，已选择的促销规则
        //比较时包含，已选择的促销规则
        public virtual void setEffectDiscountRules(DiscountContext context)
        {
            // Sets the Selected and Effect flags on the context's own expected rule. It returns
            // early on an empty basket. Otherwise it runs the before-calculate hook, rebuilds the
            // handler context, lets the last operated item take precedence, computes the default
            // result, and then tests each remaining item.
            if (context.Basket.BasketItems.Count == 0)
            {
                return;
            }
            DiscountService.Instance.attachBeforeCalculate(context);
            context.HandlerContext = DiscountRegistrator.Instance.initDiscountHandlerContext(context);  
            //让上一个操作的优先级别最高
            setLastOperateDiscountRule(context);

            DiscountResult defaultResult = selectDefaultDiscountRules(context, context.ExpectedRule);
            setEffectDiscountRules(context, context.ExpectedRule, defaultResult);
        }

        /// <summary>
        /// Gives the item the user last operated on priority over the other selected items. Nothing
        /// else is done when that item is null, unselected or already effective. Otherwise the
        /// selected items are replayed in list order on a scratch result. An item before the
        /// operated one is deselected if the operated item can no longer compute after it; an item
        /// after it is deselected if it cannot compute itself. For A, operated B, C: if B fails
        /// after A, A is deselected; if C then fails, C is deselected too.
        /// </summary>
        private void setLastOperateDiscountRule(DiscountContext context)
        {
            ExpectedMatchingRuleItem operateItem = context.ExpectedRule.OperateExpectedRuleItem;
            // Cleared before the checks below, so a later call does not apply the same precedence
            // again, even when this call returns early.
            context.ExpectedRule.OperateExpectedRuleItem = null;//设置为空
            if (operateItem == null || !operateItem.Selected || operateItem.Effect)
            {
                return;
            }
            context.HandlerContext.initChoosePromotionHandlers(context, false);
            DiscountResult tmpResult = new DiscountResult(context);
            // IndexOf gives -1 when the operated item is not in the list; every selected item then
            // takes the last branch, and the operated item itself is never calculated.
            int operatePos = context.ExpectedRule.ExpectedRuleItems.IndexOf(operateItem);
            for (int i = 0; i < context.ExpectedRule.ExpectedRuleItems.Count; i++)
            {
                ExpectedMatchingRuleItem item = context.ExpectedRule.ExpectedRuleItems[i];
                if (!item.Selected)
                {
                    continue;
                }
                // Basket-bound items are reached through calculateItem, which gathers them for the
                // rule-bound item of the same discount type.
                if (item.BindType == ExpectedMatchingBindType.RuleAndBasketType)
                {
                    continue;// 商品级别的作用，单作用的商品项中即可
                }
                if (i < operatePos)
                {
                    IList<BasketItem> tmpItems = tmpResult.DiscountBasketItems;
                    // The earlier basket list is kept in tmpItems so it can be put back if this
                    // item has to be dropped.
                    tmpResult.DiscountBasketItems = BasketItemUtil.deepcopy(tmpItems);
                    calculateItem(context, tmpResult, item);

                    // The operated item is passed with doCal false, and its outcome decides
                    // whether the earlier item stays selected.
                    bool calculated = calculateItem(context, tmpResult, operateItem, false);
                    if (!calculated)
                    {
                        tmpResult.DiscountBasketItems = tmpItems;
                        item.Selected = false;
                    }
                }
                else if (i == operatePos)
                {
                    calculateItem(context, tmpResult, operateItem);
                }
                else
                {
                    bool calculated = calculateItem(context, tmpResult, item);
                    if (!calculated)
                    {
                        item.Selected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when every item in matchRuleItems matches some composite group of the
        /// result, as found by getResultRuleItems; an empty list gives true. Only presence is
        /// tested, and the stored bool is never read.
        /// </summary>
        private bool resultContainsAllRuleItems(DiscountContext context, DiscountResult result, List<ExpectedMatchingRuleItem> matchRuleItems)
        {
            IDictionary<ExpectedMatchingRuleItem, bool> ruleItemMaps = new Dictionary<ExpectedMatchingRuleItem, bool>();
            List<ExpectedMatchingRuleItem> resultRuleItems = getResultRuleItems(result, context.ExpectedRule);
            for (int i = 0; i < resultRuleItems.Count; i++)
            {
                ExpectedMatchingRuleItem resultRuleItem = resultRuleItems[i];
                ruleItemMaps[resultRuleItem] = true;
            }
            foreach (var matchRuleItem in matchRuleItems)
            {
                bool contains = false;
                if (!ruleItemMaps.TryGetValue(matchRuleItem, out contains))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets Effect for each item that is neither basket-bound nor already in the default
        /// result. The item is selected for a moment and the rules are recalculated. Effect is true
        /// only if the new result still holds all default items plus this one, so an item that
        /// would push out a default item is marked not effective. The context's expected rule is
        /// swapped for selectGroup during the test.
        /// </summary>
        private void setEffectDiscountRules(DiscountContext context, ExpectedMatchingRule selectGroup, DiscountResult defaultResult)
        {
            var orignGroup = context.ExpectedRule;//备份原分组
            context.ExpectedRule = selectGroup;
            List<ExpectedMatchingRuleItem> resultRuleItems = getResultRuleItems(defaultResult, selectGroup); //获得可组合的促销规则集合
            for (int i = 0; i < selectGroup.ExpectedRuleItems.Count; i++)//跳过默认已组合的规则项，因为不需要再重复的判断
            {
                ExpectedMatchingRuleItem item = selectGroup.ExpectedRuleItems[i];
                if (item.BindType == ExpectedMatchingBindType.RuleAndBasketType) //跳过商品分组
                {
                    continue;
                }

                // Items already in the default result keep the Effect value set by
                // selectDefaultDiscountRules.
                if (resultRuleItems.Contains(item))
                {
                    continue;
                }

                bool orignSelected = item.Selected;
                item.Selected = true; //临时设置为选中,处理群组比较时使用
                // Handlers are re-initialised each time because the selected set has just changed.
                context.HandlerContext.initChoosePromotionHandlers(context, true);
                DiscountResult tmpResult = DiscountService.Instance.calculateWithRules(context);
                // Added only for this check and removed right after, so the next item is tested
                // against the default items alone.
                resultRuleItems.Add(item);
                item.Effect = resultContainsAllRuleItems(context, tmpResult, resultRuleItems);//处理规则项目影响状态
                resultRuleItems.Remove(item);
                // Puts back the item's original selection; only Effect keeps the outcome of the
                // test.
                item.Selected = orignSelected;
            }
            //还原
            context.ExpectedRule = orignGroup;
        }

        /// <summary>
        /// Maps each composite group of the result to an expected item of selectGroup and returns
        /// the distinct items in order of first appearance. Groups with no matching item are
        /// skipped.
        /// </summary>
        public List<ExpectedMatchingRuleItem> getResultRuleItems(DiscountResult result, ExpectedMatchingRule selectGroup)
        {
            List<ExpectedMatchingRuleItem> resultRuleItems = new List<ExpectedMatchingRuleItem>();
            List<DiscountCompositeGroup> discountCompositeGroups = result.getDiscountCompositeGroups();
            foreach (DiscountCompositeGroup discountCompositeGroup in discountCompositeGroups)
            {
                ExpectedMatchedRuleItem matchResult = getResultRuleItem(discountCompositeGroup, selectGroup);
                if (matchResult == null)
                {
                    continue;
                }

                if (!resultRuleItems.Contains(matchResult.ExpectedRuleItem))
                {
                    resultRuleItems.Add(matchResult.ExpectedRuleItem);
                }
            }
            return resultRuleItems;
        }

        private ExpectedMatchedRuleItem getResultRuleItem(DiscountCompositeGroup discountCompositeGroup, ExpectedMatchingRule selectGroup)
        {
            DiscountModel discountModel = discountCompositeGroup.DiscountModel;
            PromotionRule promotionRule = discountModel.PromotionRuleConfiguration.PromotionRule;
            // Groups with a positive rule uid are matched as rule-bound items by type and uid; all
            // others as model-bound items by type only.
            if (promotionRule.Uid > 0)
            {
                return selectGroup.matchExpectedMatchRuleType(null, discountModel.DiscountModelType, promotionRule.Uid, null);
            }
            else
            {
                return selectGroup.matchExpectedMatchModelType(null, discountModel.DiscountModelType, null);
            }
        }

        //计算出当前所有可用的促销预案（这是给界面提供使用）
        //计算是逐条计算效果，所以和组合后效果是不一样的
        public virtual ExpectedMatchingRule getEnableDiscountRules(DiscountContext context)
        {
            // Builds a fresh expected rule listing the discounts the basket could receive. It
            // copies the basket-bound items, adds an item for each handler that computes on its
            // own against the basket, then marks the default and effective ones. An empty basket
            // returns the empty rule.
            ExpectedMatchingRule enableRules = new ExpectedMatchingRule();
            if (context.Basket.BasketItems.Count == 0)
            {
                return enableRules;
            }
            // Basket-bound items are copied by reference, so flags and amounts set on them later
            // also show in the context's own rule.
            copyExpected(context, enableRules);
            DiscountService.Instance.attachBeforeCalculate(context);
            context.HandlerContext = DiscountRegistrator.Instance.initDiscountHandlerContext(context);
            addAnyPossibleDiscountRules(context, enableRules);

            // selectDefaultDiscountRules does not swap the context's expected rule. The default
            // calculation is therefore made with the context's own rule, while flags, priorities
            // and amounts are written to the items of enableRules.
            DiscountResult defaultResult = selectDefaultDiscountRules(context, enableRules);
            setEffectDiscountRules(context, enableRules, defaultResult);
            return enableRules;
        }

        //添加任何可能符合的促销项
        private void addAnyPossibleDiscountRules(DiscountContext context, ExpectedMatchingRule selectGroup)
        {
            // Candidates come from the adjustable handlers, with the choose-promotion handlers
            // initialised to false while selectGroup stands in as the context's expected rule.
            // Each handler is asked to calculate on a scratch result with doCal false. For each
            // success a new item is added: model-bound for single handlers, rule-bound and named
            // after the promotion rule for promotion handlers.
            var orignGroup = context.ExpectedRule;//备份原分组
            context.ExpectedRule = selectGroup;
            context.HandlerContext.initChoosePromotionHandlers(context, false);
            // One scratch result is shared by every handler in this loop.
            DiscountResult tmpResult = new DiscountResult(context);
            foreach (DiscountHandler handler in context.HandlerContext.AdjustableHandlers)
            {
                //仅仅增加会员促销规则，因为这个计算会很快
                //模拟小票递增方式促销配置过于繁琐,不做处理
                if (handler is SingleDiscountHandler)
                {
                    // Other single-discount rules are not offered here.
                    if (!(handler.DiscountRule is CustomerDiscountRule)) //会员促销类别，开启单一方式，预先计算总共的会员促销折扣
                    {
                        continue;
                    }
                    if (!handler.calculate(tmpResult, false))
                    {
                        continue;
                    }

                    ExpectedMatchingRuleItem ruleItem = selectGroup.initModelTypeExpect(context, handler.DiscountRule.getDiscountModelType(), null);
                    ruleItem.RuleName = "会员促销";
                    // Added unselected; selectDefaultDiscountRules may select it later if the
                    // default result maps to it.
                    ruleItem.Selected = false;
                    ruleItem.Display = true;
                    selectGroup.ExpectedRuleItems.Add(ruleItem);
                }
                else if (handler is PromotionTypeDiscountHandler) //优惠方式，满减||组合优惠||组合方案，包括会员方式的组合优惠
                {
                    PromotionTypeDiscountHandler promotionTypeDiscountHandler = (PromotionTypeDiscountHandler)handler;
                    PromotionDSLRule promotionDSLRule = (PromotionDSLRule)promotionTypeDiscountHandler.DiscountRule;
                    // Each promotion of a type handler is tried and added separately, so one
                    // handler can contribute several items.
                    foreach (PromotionRuleConfiguration promotion in promotionTypeDiscountHandler.Promotions)
                    {
                        bool effective = promotionTypeDiscountHandler.calculate(tmpResult, promotion, false);
                        if (!effective)
                        {
                            continue;
                        }

                        ExpectedMatchingRuleItem ruleItem = selectGroup.initRuleTypeExpect(context, promotionDSLRule.getDiscountModelType(), promotion.PromotionRule.Uid, null);
                        ruleItem.RuleName = promotion.PromotionRule.Name;
                        ruleItem.Selected = false;
                        ruleItem.Display = true;
                        selectGroup.ExpectedRuleItems.Add(ruleItem);
                    }
                }
                else if (handler is PromotionRuleDiscountHandler) //非会员方式的组合优惠和组合方案
                {
                    PromotionRuleDiscountHandler promotionRuleDiscountHandler = (PromotionRuleDiscountHandler)handler;
                    bool effective = promotionRuleDiscountHandler.calculate(tmpResult, false);
                    if (!effective)
                    {
                        continue;
                    }
                    ExpectedMatchingRuleItem ruleItem = selectGroup.initRuleTypeExpect(context, promotionRuleDiscountHandler.DiscountRule.getDiscountModelType(), promotionRuleDiscountHandler.Promotion.PromotionRule.Uid, null);
                    ruleItem.RuleName = promotionRuleDiscountHandler.Promotion.PromotionRule.Name;
                    ruleItem.Selected = false;
                    ruleItem.Display = true;
                    selectGroup.ExpectedRuleItems.Add(ruleItem);
                }
            }
            //还原
            context.ExpectedRule = orignGroup;
        }

        /// <summary>
        /// Starts selectGroup with the context's custom priority and its basket-bound items only;
        /// the model-bound and rule-bound items are rebuilt by addAnyPossibleDiscountRules.
        /// </summary>
        private void copyExpected(DiscountContext context, ExpectedMatchingRule selectGroup)
        {
            selectGroup.CustomPriority = context.ExpectedRule.CustomPriority;
            foreach (ExpectedMatchingRuleItem item in context.ExpectedRule.ExpectedRuleItems)
            {
                if (item.BindType == ExpectedMatchingBindType.RuleAndBasketType)
                {
                    selectGroup.ExpectedRuleItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Calculates with the choose-promotion handlers initialised to true and runs the
        /// after-calculate hook. It then writes back onto selectGroup which items the result used:
        /// found items are selected, made effective, given a priority if they had none, and given
        /// their share of the discount. The result is returned for the effect test.
        /// </summary>
        private DiscountResult selectDefaultDiscountRules(DiscountContext context, ExpectedMatchingRule selectGroup)
        {
            context.HandlerContext.initChoosePromotionHandlers(context, true);
            DiscountResult result = DiscountService.Instance.calculateWithRules(context);
            DiscountService.Instance.attachAfterCalculate(context, result);

            for (int i = 0; i < selectGroup.ExpectedRuleItems.Count; i++) //先清空营销金额
            {
                ExpectedMatchingRuleItem item = selectGroup.ExpectedRuleItems[i];
                // Zeroed first, so items missing from the result show no discount money.
                item.DiscountMoney = 0;
            }
            IList<ExpectedMatchingRuleItem> resultRuleItems = getResultRuleItems(result, selectGroup);
            for (int i = 0; i < resultRuleItems.Count; i++)
            {
                ExpectedMatchingRuleItem item = resultRuleItems[i];
                item.Selected = true;
                item.Effect = true;
                if (!item.Priority.HasValue)
                {
                    // Priority follows the order items appear in the result: with found items X
                    // (no priority) and Y (priority 5), X gets 1 and Y keeps 5.
                    item.Priority = i + 1; //排序
                }

                if (item.BindType == ExpectedMatchingBindType.ModelType)
                {
                    item.DiscountMoney = result.getUsedDiscountMoney(item.DiscountType);
                }
                else if (item.BindType == ExpectedMatchingBindType.RuleType ||
                        item.BindType == ExpectedMatchingBindType.RuleAndBasketType)
                {
                    // RuleUid.Value needs rule-bound and basket-bound items to carry a rule uid.
                    item.DiscountMoney = result.getUsedPromotionDiscountMoney(item.DiscountType, item.RuleUid.Value);
                }
            }

            // For example, an after-discount total of 100 with 10 of pass-product discount gives a
            // TotalAmount of 90.
            selectGroup.TotalAmount = result.TotalAmountAfterDiscountAppliedWithAdditionalPrice - result.PassProductDiscountTotalAmountWithTax; //排除赠送促销

            return result;
        }

        /// <summary>
        /// Asks the adjustable handlers of the item's discount model type to compute it against the
        /// result, passing doCal through, and returns whether any succeeded. For a rule-bound item,
        /// the basket-bound items of the same discount type are sent in its place when there are
        /// any. Otherwise the item itself is sent alone.
        /// </summary>
        private bool calculateItem(DiscountContext context, DiscountResult result, ExpectedMatchingRuleItem ruleItem, bool doCal = true)
        {
            List<ExpectedMatchingRuleItem> ruleItems = new List<ExpectedMatchingRuleItem>();
            if (ruleItem.BindType == ExpectedMatchingBindType.RuleType) //查找是否存在商品类型
            {
                foreach (ExpectedMatchingRuleItem item in context.ExpectedRule.ExpectedRuleItems)
                {
                    if (item.BindType != ExpectedMatchingBindType.RuleAndBasketType)
                    {
                        continue;
                    }
                    if (item.DiscountType != ruleItem.DiscountType)
                    {
                        continue;
                    }
                    ruleItems.Add(item);
                }
            }
            if (ruleItems.Count <= 0)
            {
                ruleItems.Add(ruleItem);
            }

            bool calculated = false;//是否计算成功，如果计算失败，判定排列在之前
            foreach (DiscountHandler handler in context.HandlerContext.AdjustableHandlers)
            {
                if (handler.DiscountRule.getDiscountModelType() != ruleItem.DiscountType)
                {
                    continue;
                }
                // Handlers are tried in order and the loop stops at the first success, so at most
                // one handler computes the item.
                if (handler.calculateExpected(result, ruleItems, doCal))
                {
                    calculated = true;
                    break;
                }
            }
            return calculated;
        }
    }
}
