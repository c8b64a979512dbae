/*
 * Base class for checkout promotion rules that load, prune and apply promotion configurations.
 * queryPromotions loads the configurations for the user and day and adds the ones tied to the
 * customer's coupons. It then swaps in fresh coupon records and caps each rule's end time at the
 * earliest coupon expiry. filterPromotions prunes that list in place through a fixed chain of
 * checks, several of which log a PromotionReason on the context's HandlerContext. calculate
 * applies one configuration: it counts the remaining uses with getAvaliableTimes, narrows the
 * basket with filterBasketItems and hands a DiscountPretreatorContext plus this rule to the
 * result's PretreatCalculator.
 */
namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Newtonsoft.Json;

    using cn.dalrerio.peltalin.checkout.domain;
    using cn.dalrerio.peltalin.checkout.vo;

    /// <summary>
    /// Subclasses supply the model type, stack count, item filter, loading and scope test; this
    /// base holds the shared loading, filtering and use-count logic.
    /// </summary>
    public abstract class PromotionDSLRule : DiscountRule
    {
        /// <summary>
        /// 获得折扣模式类型
        /// </summary>
        /// <returns> 折扣模式类型    </returns>
        public abstract DiscountModelType getDiscountModelType();

        /// <summary>
        /// 获取阶梯堆叠次数 
        /// </summary>
        public abstract int getStackableTimes(DiscountContext context, DiscountResult result, PromotionRuleConfiguration promotion, ExpectedMatchingRuleItem expectedItem);

        /// <summary>
        /// 促销计算上下文
        /// </summary>
        public abstract bool tryDoPromotion(DiscountPretreatorContext context);

        /// <summary>
        /// 优惠折扣分组初始化
        /// </summary>
        /// <param name="context">                 优惠上下文            </param>
        /// <param name="promotion">               优惠配置            </param>
        /// <param name="clonePromotion">          是否克隆优惠配置            </param>
        /// <returns> 返回优惠折扣分组           </returns>
        public abstract DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context, PromotionRuleConfiguration promotion, bool clonePromotion = false);

        /// <summary>
        /// calculate passes result.DiscountBasketItems here, and an empty return makes it log a
        /// Mutex reason and give up on the promotion.
        /// </summary>
        public abstract IList<BasketItem> filterBasketItems(DiscountContext context, PromotionRuleConfiguration promotion, IList<BasketItem> basketItems, ExpectedMatchingRuleItem expectedItem);

        /// <summary>
        /// Called two ways in this class: with user and day and no coupon uid by queryPromotions,
        /// and with user and coupon uid but no date by addCouponPromotions.
        /// </summary>
        public abstract List<PromotionRuleConfiguration> loadPromotions(int? userId, DateTime? date, long? promotionCouponUid);

        /// <summary>
        /// 判断该商品是否满足参与优惠的要求
        /// </summary>
        /// <param name="context">       上下文            </param>
        /// <param name="promotion">     优惠配置            </param>
        /// <param name="basketItem">    订单项            </param>
        /// <returns>               是否满足参与优惠的要求           </returns>
        public abstract bool isInScope(DiscountContext context, PromotionRuleConfiguration promotion, BasketItem basketItem);

        public abstract void filterPromotionsWithBasket(DiscountContext context, List<PromotionRuleConfiguration> items);

        /// <summary>
        /// 计算折扣金额
        /// </summary>
        /// <param name="context"> 折扣上下文 </param>
        /// <param name="result"> 折扣计算结果 </param>
        /// <returns> 返回是否计算有效 </returns>
        public virtual bool checkCalculate(DiscountContext context, DiscountResult result, PromotionRuleConfiguration promotion, ExpectedMatchingRuleItem expectedItem, bool doPromotion = true)
        {
            // The base accepts every call, so calculate goes straight on to the use count; an
            // override returning false stops calculate before any limit or basket work.
            return true;
        }

        /// <summary>
        /// Steps run cheapest first: the check, then the use count, then basket filtering, and only
        /// then is a composite group built and the pretreat calculator invoked.
        /// </summary>
        public virtual bool calculate(DiscountContext context, DiscountResult result, PromotionRuleConfiguration promotion, ExpectedMatchingRuleItem expectedItem, bool doPromotion = true)
        {
            if (!checkCalculate(context, result, promotion, expectedItem, doPromotion))
            {
                return false;
            }

            // Any value at or below zero means no use is left for this promotion, so nothing
            // further is built.
            int availableTimes = getAvaliableTimes(context, result, promotion, expectedItem);
            if (availableTimes <= 0)
            {
                return false;
            }

            IList<BasketItem> basketItems = filterBasketItems(context, promotion, result.DiscountBasketItems, expectedItem);
            if (basketItems.Count <= 0)
            {
                // No basket item is left for this promotion, so the reason is logged against this
                // result as Mutex before giving up.
                context.HandlerContext.addPromotionReason(result, new PromotionReason(promotion, PromotionReasonType.Mutex));
                return false;
            }

            // A new group per call, built without cloning the promotion (clonePromotion is false).
            DiscountCompositeGroup discountCompositeGroup = initDiscountCompositeGroup(context, promotion, false);
            // availableTimes travels with the context so the pretreat step knows how many more
            // times the promotion may apply.
            DiscountPretreatorContext pretreatorContext = new DiscountPretreatorContext(context, result, discountCompositeGroup, promotion, basketItems, expectedItem, availableTimes);
            pretreatorContext.DoPromotion = doPromotion;
            return result.PretreatCalculator.invoke(pretreatorContext, this);
        }

        /// <summary>
        /// Remaining uses are the stack count, capped by the per-customer limit, minus uses already
        /// in this result, capped by the expected match count. Example: stack 5, limit 3 with 1
        /// used gives min(5, 2) = 2; one use already in the result leaves 1; a MatchCount of 4
        /// keeps 1.
        /// </summary>
        public int getAvaliableTimes(DiscountContext context, DiscountResult result, PromotionRuleConfiguration promotion, ExpectedMatchingRuleItem expectedItem)
        {
            int times = getStackableTimes(context, result, promotion, expectedItem);

            // do by count limit
            int? customerLimitTimes = promotion.PromotionRule.CustomerLimitTimes;
            // A null or zero limit means no per-customer cap is applied.
            if (customerLimitTimes != null && customerLimitTimes != 0)
            {
                PromotionLimit promotionLimit = context.PromotionLimits.Find(it => { return it.PromotionRuleUid == promotion.PromotionRule.Uid; });
                // With no PromotionLimit entry for this rule uid, the customer counts as having
                // used it zero times.
                int customerTotalTimes = promotionLimit != null ? promotionLimit.CustomerTotalTimes : 0;
                times = Math.Min(times, customerLimitTimes.Value - customerTotalTimes);
            }
            // The subtraction is skipped only when times is exactly zero; calculate rejects any
            // result at or below zero.
            if (times != 0)
            {
                times -= result.getPromotionCount(promotion);
            }
            if (expectedItem != null && expectedItem.MatchCount != null)
            {
                // A missing MatchCount leaves times untouched, since this branch needs it to be
                // non-null.
                times = Math.Min(times, expectedItem.MatchCount.GetValueOrDefault());
            }
            return times;
        }

        public virtual List<PromotionRuleConfiguration> queryPromotions(DiscountContext context)
        {
            // Only the date part of DiscountDate is passed, so loading works per day while the
            // time-of-day checks happen later in filterPromotions.
            List<PromotionRuleConfiguration> items = loadPromotions(context.UserId, context.DiscountDate.Date, null);
            addCouponPromotions(context, items);
            // Runs after addCouponPromotions so the coupon-bound configurations it added also get
            // fresh coupons and a capped end time.
            initPromotionCoupon(context, items);
            return items;
        }

        private void addCouponPromotions(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            // For each coupon held in the credential, the matching promotion is loaded by coupon
            // uid unless the list already holds it.
            foreach (var coupon in context.DiscountCredential.Coupons)
            {
                if (coupon.PromotionCoupon == null || coupon.PromotionCoupon.PromotionRule == null)
                {
                    continue;
                }

                // Coupons whose rule type does not fit this rule's model type belong to other
                // rules and are skipped.
                if (!DiscountModelTypeUtil.match(getDiscountModelType(), coupon.PromotionCoupon.PromotionRule.Type))
                {
                    continue;
                }
                // Only coupons with an expiry later than the coupon definition's EndDate are
                // loaded here; a missing expiry also skips the coupon.
                if (coupon.ExpiredDate == null || coupon.ExpiredDate <= coupon.PromotionCoupon.EndDate)
                {
                    continue;
                }

                bool alreadyLoaded = false;
                foreach (var item in items)
                {
                    // Comparing coupon uids keeps a coupon promotion from being added twice when
                    // the date-based load already returned it.
                    if (item.PromotionCoupon.Uid == coupon.PromotionCoupon.Uid)
                    {
                        alreadyLoaded = true;
                        break;
                    }
                }

                if (alreadyLoaded)
                {
                    continue;
                }

                List<PromotionRuleConfiguration> couponPromotions = loadPromotions(context.UserId, null, coupon.PromotionCoupon.Uid);

                if (couponPromotions.Count > 0)
                {
                    items.AddRange(couponPromotions);
                }
            }
        }

        private void initPromotionCoupon(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            // Only items with a positive coupon uid are bound to a coupon, so the rest are left as
            // loaded.
            IList<long> couponUids = items.Where(it => { return it.PromotionCoupon.Uid > 0; }).Select(it => it.PromotionCoupon.Uid).ToList();
            if (couponUids.Count <= 0)
            {
                return;
            }
            Dictionary<long, PromotionCoupon> couponMap = new Dictionary<long, PromotionCoupon>();
            // One batch lookup for all coupon uids; when a uid repeats, the later record in the
            // map wins.
            IList<PromotionCoupon> promotionCoupons = DiscountService.Instance.getPromotionCoupons(context, couponUids);
            foreach (var coupon in promotionCoupons)
            {
                couponMap[coupon.Uid] = coupon;
            }
            foreach (var item in items)
            {
                if (item.PromotionCoupon.Uid <= 0)
                {
                    continue;
                }
                PromotionCoupon coupon = null;
                if (!couponMap.TryGetValue(item.PromotionCoupon.Uid, out coupon))
                {
                    // A coupon the lookup did not return keeps its loaded object but has Enable
                    // set to 1.
                    item.PromotionCoupon.Enable = 1;
                }
                else
                {
                    item.PromotionCoupon = coupon;
                }
                DateTime? minExpireds = getCouponMinExpired(context, item);
                if (minExpireds != null)
                {
                    // The rule end time becomes the earliest expiry of the customer's copies of
                    // this coupon, so the date filter later drops it once that copy has expired.
                    item.PromotionRule.EndDateTime = minExpireds;
                }
            }
        }

        /// <summary>
        /// Scans the credential's coupons with the same coupon uid and keeps the earliest
        /// ExpiredDate, e.g. expiries on the 10th and the 5th give the 5th; no match gives null.
        /// </summary>
        private DateTime? getCouponMinExpired(DiscountContext context, PromotionRuleConfiguration promotionRuleConfiguration)
        {
            DateTime? minExpired = null;
            foreach (var coupon in context.DiscountCredential.Coupons)
            {
                if (coupon.PromotionCouponUid != promotionRuleConfiguration.PromotionCoupon.Uid)
                {
                    continue;
                }
                if (minExpired == null || minExpired.Value.CompareTo(coupon.ExpiredDate) > 0)
                {
                    minExpired = coupon.ExpiredDate;
                }
            }
            return minExpired;
        }

        /// <summary>
        /// 对优惠方案排序 
        /// </summary>
        public virtual void sortPromotions(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            // The comparator gets the context and the full list as well as the two items it
            // compares.
            items.Sort(new PromotionRuleConfigurationDefaultComparator<PromotionRuleConfiguration>(context, items));
        }

        /// <summary>
        /// 过滤优惠方案
        /// </summary>
        /// <param name="context"> 折扣上下文 </param>
        /// <param name="items"> 优惠方案数组 </param>
        public virtual void filterPromotions(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            // 2、过滤： 适用时间
            excludeInvalidPromotionRuleConfigurationsByDateTimeValidation(context, items);
            // 3、过滤：跳过指定类型
            excludeInvalidPromotionRuleConfigurationsBySkippingMatchingPromotionRuleUids(context, items);
            // 4、过滤：指定优惠券
            excludeInvalidPromotionRuleConfigurationsByCouponValidation(context, items);
            // 5、过滤：会员专属
            excludeInvalidPromotionRuleConfigurationsByCustomerValidation(context, items);
            // 6、过滤：礼品卡
            excludeInvalidPromotionRuleConfigurationsByShoppingCardValidation(context, items);
            // 7、过滤：服务专享
            excludeInvalidPromotionRuleConfigurationsByCustomerPrivilegeCardValidation(context, items);
            // 8、过滤：支付方式
            excludeInvalidPromotionRuleConfigurationsByPaymethodValidation(context, items);
            // 9、过滤：结账方式
            excludeInvalidPromotionRuleConfigurationsByModeValidation(context, items);
        }

        /// <summary>
        /// 结账方式验证
        /// </summary>
        public virtual void excludeInvalidPromotionRuleConfigurationsByModeValidation(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            string mode = context.Mode;

            // No mode, or a blank one, turns this check off for every promotion.
            if (mode == null || "".Equals(mode.Trim()))
            {
                return;
            }
            // Every filter walks the list backwards so RemoveAt does not shift the items still to
            // be visited.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                PromotionRuleConfiguration item = items[i];
                PromotionRule rule = item.PromotionRule;
                List<string> paymodes = rule.Modes;
                // A rule with no modes listed fits every checkout mode.
                if (paymodes.Count == 0)
                {
                    continue;
                }
                if (paymodes.Contains(mode))
                {
                    continue;
                }
                context.HandlerContext.addPromotionReason(new PromotionReason(item, PromotionReasonType.Mode));
                items.RemoveAt(i);
            }
        }

        public virtual void excludeInvalidPromotionRuleConfigurationsByPaymethodValidation(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            IList<Paymethod> paymethods = context.Paymethods;
            // With no payment methods on the context, no promotion is dropped for payment reasons.
            if (paymethods.Count == 0)
            {
                return;
            }
            List<int> codes = paymethods.Select(it => it.Code).ToList();
            for (int i = items.Count - 1; i >= 0; i--)
            {
                PromotionRuleConfiguration item = items[i];
                PromotionRule rule = item.PromotionRule;
                string promotionPaymethods = rule.Paymethods;
                if (promotionPaymethods == null || promotionPaymethods.Length == 0)
                {
                    continue;
                }
                // Paymethods is a comma-separated list of integer codes, e.g. "1,3".
                List<int> paymethodCodes = promotionPaymethods.Split(',').Select(paymethod => int.Parse(paymethod)).ToList();
                // Every payment method on the context must be allowed by the rule: with codes [1,
                // 2] and a rule of "1,3", code 2 fails and the promotion is removed.
                foreach (int code in codes)
                {
                    if (paymethodCodes.Contains(code))
                    {
                        continue;
                    }
                    context.HandlerContext.addPromotionReason(new PromotionReason(item, PromotionReasonType.Paymethod));
                    items.RemoveAt(i);
                    // The break keeps a second failing code from removing index i again.
                    break;
                }
            }
        }

        public virtual void excludeInvalidPromotionRuleConfigurationsBySkippingMatchingPromotionRuleUids(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            ExpectedMatchingRule expectedRule = context.ExpectedRule;
            if (expectedRule == null || expectedRule.ExpectedRuleItems.Count == 0)
            {
                return;
            }
            for (int i = items.Count - 1; i >= 0; i--)
            {
                PromotionRuleConfiguration item = items[i];
                // A non-null match for this model type and rule uid drops the promotion, and no
                // reason is logged.
                ExpectedMatchedRuleItem unmatchedExpectedItem = expectedRule.matchExpectedMatchRuleType(false, getDiscountModelType(), item.PromotionRule.Uid, null);
                // 找到了不匹配的规则
                if (unmatchedExpectedItem == null)
                {
                    continue;
                }
                items.RemoveAt(i);
            }

        }

        /// <summary>
        /// 会员限制
        /// memberOnly 1限制会员才能享受优惠
        /// </summary>
        public virtual void excludeInvalidPromotionRuleConfigurationsByCustomerValidation(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            // A customer uid above zero is treated as a logged-in customer.
            bool isCustomer = context.Customer.Uid > 0;

            for (int i = items.Count - 1; i >= 0; i--)
            {
                PromotionRuleConfiguration item = items[i];
                PromotionRule rule = item.PromotionRule;
                int memberOnly = rule.ForCustomer ?? 0;
                // 1限制会员
                if (memberOnly == 1)
                {
                    // 如果当前不是会员
                    if (!isCustomer)
                    {
                        context.HandlerContext.addPromotionReason(new PromotionReason(item, PromotionReasonType.ForCustomer));
                        items.RemoveAt(i);
                        // Continue moves past the removed item so the category check below cannot
                        // remove index i a second time.
                        continue;
                    }
                }

                // The category check runs for every ForCustomer value other than null and 0, not
                // just 1.
                bool isEligible = isEligibleForForCustomer(context, item);
                if (!isEligible)
                {
                    context.HandlerContext.addPromotionReason(new PromotionReason(item, PromotionReasonType.ForCustomer));
                    items.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Eligible when ForCustomer is null or 0, when no rule has category limits, or when this
        /// rule has none. Otherwise the customer must be logged in, have a category and that
        /// category must be listed. Example: rule categories [2, 5] pass a customer in category 5
        /// and reject one in category 3.
        /// </summary>
        private bool isEligibleForForCustomer(DiscountContext context, PromotionRuleConfiguration promotionRuleConfiguration)
        {
            if (promotionRuleConfiguration.PromotionRule.ForCustomer == null || promotionRuleConfiguration.PromotionRule.ForCustomer.Equals(0))
            {
                return true;
            }
            // The rule-to-category map is cached in the context's PropertyBag, so the data
            // provider is queried only once per context.
            Dictionary<long, List<long>> map = (Dictionary<long, List<long>>)context.PropertyBag.getProperty("PromotionRuleCustomerCategories");
            if (map == null)
            {
                map = new Dictionary<long, List<long>>();
                IList<PromotionRuleCustomerCategory> promotionRuleCustomerCategories = cn.dalrerio.peltalin.checkout.data.DataProviderManager.DataProvider.getPromotionRuleCustomerCategories(context.UserId);
                foreach (var item in promotionRuleCustomerCategories)
                {
                    List<long> customerCategorieUids;
                    // Groups the flat provider rows by promotion rule uid into lists of customer
                    // category uids.
                    if (!map.TryGetValue(item.PromotionRuleUid, out customerCategorieUids))
                    {
                        customerCategorieUids = new List<long>();
                        map[item.PromotionRuleUid] = customerCategorieUids;
                    }

                    customerCategorieUids.Add(item.CustomerCategoryUid);
                }
                context.PropertyBag.putProperty("PromotionRuleCustomerCategories", map);
            }

            if (map.Count == 0)
            {
                return true;
            }

            List<long> exCustomerCategorieUids;
            if (!map.TryGetValue(promotionRuleConfiguration.PromotionRule.Uid, out exCustomerCategorieUids))
            {
                return true;
            }

            long? customerCategoryUid = null;
            if (context.Customer.Uid > 0)
            {
                customerCategoryUid = context.Customer.CustomerCategoryUid;
            }

            // A guest has no category, so a rule with category limits rejects them.
            if (customerCategoryUid == null)
            {
                return false;
            }

            if (exCustomerCategorieUids.Contains(customerCategoryUid.Value))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 过期损坏
        /// </summary>
        public virtual void excludeInvalidPromotionRuleConfigurationsByDateTimeValidation(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                PromotionRuleConfiguration item = items[i];
                PromotionRule rule = item.PromotionRule;
                // The else-if chain removes an item at most once: after the end time, before the
                // start time, or outside the cron schedule or excluded times. EndDateTime may hold
                // the coupon expiry set by initPromotionCoupon.
                if (rule.EndDateTime != null && context.DiscountDate.CompareTo(rule.EndDateTime) > 0)
                {
                    context.HandlerContext.addPromotionReason(new PromotionReason(item, PromotionReasonType.DateTime));
                    items.RemoveAt(i);
                }
                else if (rule.StartDateTime != null && context.DiscountDate.CompareTo(rule.StartDateTime) < 0)
                {
                    context.HandlerContext.addPromotionReason(new PromotionReason(item, PromotionReasonType.DateTime));
                    items.RemoveAt(i);
                }
                else
                {
                    bool canUsed = PromotionUtils.canUseRuleAtTheTime(context.DiscountDate, rule.CronExpression, rule.ExcludeDateTime);
                    if (!canUsed)
                    {
                        context.HandlerContext.addPromotionReason(new PromotionReason(item, PromotionReasonType.DateTime));
                        items.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// 优惠券检查
        /// </summary>
        public virtual void excludeInvalidPromotionRuleConfigurationsByCouponValidation(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            IList<long?> couponUids = context.DiscountCredential.CouponUids;

            for (int i = items.Count - 1; i >= 0; i--)
            {
                PromotionRuleConfiguration item = items[i];
                // Only promotions with an open coupon are checked; others pass untouched.
                if (!item.isOpenPromotionCoupon())
                {
                    continue;
                }

                // An open-coupon promotion is kept only when the credential lists its coupon uid,
                // and it is removed without a logged reason.
                if (!couponUids.Contains(item.PromotionCoupon.Uid))
                {
                    items.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// 礼品卡
        /// </summary>
        public virtual void excludeInvalidPromotionRuleConfigurationsByShoppingCardValidation(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            IList<long?> shoppingCardRuleUids = context.DiscountCredential.ShoppingCardRuleUids;
            bool applyShoppingCard = context.DiscountCredential.ApplyShoppingCard;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                PromotionRuleConfiguration item = items[i];
                ShoppingCardRule shoppingCardRule = item.ShoppingCardRule;
                long? shoppingCardRuleUid = shoppingCardRule.Uid;
                // A promotion with no shopping card rule (null or 0 uid) is not limited by this
                // check.
                if (shoppingCardRuleUid == null || shoppingCardRuleUid == 0)
                {
                    continue;
                }
                // The shopping card must be applied and its rule listed in the credential, or the
                // promotion goes.
                if (!applyShoppingCard || !shoppingCardRuleUids.Contains(shoppingCardRuleUid))
                {
                    items.RemoveAt(i);
                    continue;
                }
                // Any open entire-order discount, price or deduct amount also removes card-bound
                // promotions.
                if (context.isOpenEntireDiscount() || context.isOpenEntirePrice() || context.isOpenEntireDeductAmount())
                {
                    items.RemoveAt(i);
                    continue;
                }
            }
        }

        /// <summary>
        /// 服务专享
        /// </summary>
        public virtual void excludeInvalidPromotionRuleConfigurationsByCustomerPrivilegeCardValidation(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            // Gathers the target rule uids of PROMOTION-type items across all the customer's
            // privilege cards.
            List<long> ruleUids = context.DiscountCredential.CustomerPrivilegeCards.SelectMany(i => i.items.Where(j => j.type == (int)CustomerPrivilegeCardItemType.PROMOTION).Select(j => j.targetRuleUid)).ToList();
            for (int i = items.Count - 1; i >= 0; i--)
            {
                PromotionRuleConfiguration item = items[i];
                PromotionRule rule = item.PromotionRule;

                // Promotions that are not privilege-card rules pass; the others need a card item
                // that targets their uid.
                if (!rule.isPrivilegeCard())
                {
                    continue;
                }
                if (ruleUids.Contains(rule.Uid))
                {
                    continue;
                }
                items.RemoveAt(i);
            }
        }
    }
}
