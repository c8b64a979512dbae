/*
 * Applies buy-and-get-gift promotions at checkout: it loads gift promotion configurations, orders
 * them, drops those with no relevant basket lines, and then, for each promotion, repeatedly
 * matches gift and required lines in the basket and records discount composites on them. Matching
 * runs in one of three modes chosen from the promotion's fields: product selection rules, quorum
 * quantities, or fixed per-product quantities. Each attempt builds a PromotionGiftMatch that
 * collects the quantities claimed on each basket line. When a match succeeds and DoPromotion is
 * set, the claimed lines are split to the matched quantities and each one receives a composite in
 * a shared group built over a cloned promotion. getStackableTimes bounds how many times
 * tryDoPromotion may repeat, and filterBasketItems and isInScope choose the mode in the same order
 * as the matcher.
 */
using cn.dalrerio.peltalin.checkout.data;
using System.Collections.Generic;
using System.Linq;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;
using System;
namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion.impl
{
    public class PromotionGiftRule : PromotionDSLRule
    {

        /// <summary>
        /// Each constructed instance registers itself with the shared DiscountRegistrator, so
        /// creating an instance has that side effect as well as initialising the base rule.
        /// </summary>
        public PromotionGiftRule() : base()
        {
            DiscountRegistrator.Instance.addRule(this);
        }


        /// <summary>
        /// initDiscountCompositeGroup also passes this model type to the DiscountModel it builds
        /// for the promotion.
        /// </summary>
        public override DiscountModelType getDiscountModelType()
        {
            return DiscountModelType.PROMOTION_GIFT;
        }

        /// <summary>
        /// Fetches the gift promotions for the user, date and optional coupon uid from the data
        /// provider and returns them as base configurations; the other methods cast them back to
        /// PromotionGift.
        /// </summary>
        public override List<PromotionRuleConfiguration> loadPromotions(int? userId, DateTime? date, long? promotionCouponUid)
        {
            IList<PromotionGift> items = DataProviderManager.DataProvider.getPromotionGifts(userId, date, promotionCouponUid);
            return items.Cast<PromotionRuleConfiguration>().ToList<PromotionRuleConfiguration>();
        }

        /// <summary>
        /// Builds the group that one application of the promotion is recorded in. With
        /// clonePromotion set, as doPromotionGift does, the model holds its own copy of the
        /// promotion; filterBasketItems passes false because its group is only used to test which
        /// lines may take this discount.
        /// </summary>
        public override DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context, PromotionRuleConfiguration promotion, bool clonePromotion = false)
        {
            DiscountModel discountModel = new DiscountModel(getDiscountModelType(), clonePromotion ? promotion.Clone<PromotionGift>() : promotion);
            DiscountCompositeGroup discountCompositeGroup = new DiscountCompositeGroup(discountModel);
            // When the promotion allows the customer discount alongside it, a customer discount
            // model is attached as a combined model; otherwise the group holds only the gift
            // model.
            if (promotion.PromotionRule.EnjoyCustomerDiscount)
            {
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.CUSTOMER_DISCOUNT));
            }
            return discountCompositeGroup;
        }

        /// <summary>
        /// Applies the promotion up to StackableTimes times against the pretreatment's basket lines
        /// and returns whether it matched at least once. When DoPromotion is false the call only
        /// probes: it stops after the first successful match without splitting lines or adding
        /// composites.
        /// </summary>
        public override bool tryDoPromotion(DiscountPretreatorContext pretreatorContext)
        {
            DiscountContext context = pretreatorContext.DiscountContext;
            DiscountResult result = pretreatorContext.DiscountResult;

            PromotionGift promotion = pretreatorContext.PromotionRule as PromotionGift;
            IList<BasketItem> basketItems = pretreatorContext.BasketItems;
            ExpectedMatchingRuleItem expectedRuleItem = pretreatorContext.ExpectedRuleItem;
            int stackableTimes = pretreatorContext.StackableTimes;

            // Lines are sorted ascending before matching unless the expected item binds rule and
            // basket type, in which case the given order is kept. The quorum and selection match
            // methods walk gift candidates from the front and required candidates from the back,
            // so this order affects which lines each side claims.
            if (expectedRuleItem == null || expectedRuleItem.BindType != ExpectedMatchingBindType.RuleAndBasketType)
            {
                context.HandlerContext.SortCalculator.sort(basketItems, BasketItemSortType.ASC);
            }

            bool matched = false;
            // Each pass builds a fresh match for one application (quantity 1). When the count is
            // int.MaxValue, the loop ends only when a match fails or, in probe mode, after the
            // first success.
            for (int index = 0; index < stackableTimes; index++)
            {
                PromotionGiftMatch promotionGiftMatch = new PromotionGiftMatch(promotion, 1);
                bool tryMatched = tryMatchPromotionGift(context, promotionGiftMatch, basketItems, expectedRuleItem);
                if (tryMatched)
                {
                    matched = true;
                    if (pretreatorContext.DoPromotion)
                    {

                        // Splitting must come before doPromotionGift, because the composites are
                        // added to the split lines that replace the keys of the match
                        // dictionaries.
                        splitAvailableBasketItems(pretreatorContext, promotionGiftMatch);
                        doPromotionGift(context, result, promotionGiftMatch, expectedRuleItem);
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            // matched stays false only when the very first attempt fails; a failure after at least
            // one success adds no reason.
            if (!matched)
            {
                context.HandlerContext.addPromotionReason(result, new PromotionReason(promotion, PromotionReasonType.BasketItem));
            }
            return matched;
        }

        /// <summary>
        /// Replaces every matched line with the line returned by splitBasketItem for the matched
        /// quantity and hands each returned line to moveToTrg. Enumerating a Dictionary's keys
        /// while changing that dictionary throws, so new dictionaries are built rather than
        /// rekeying in place. Example: a line claimed for 2 is passed to splitBasketItem with 2,
        /// and the returned line is stored against 2 in the new RequireDict.
        /// </summary>
        private void splitAvailableBasketItems(DiscountPretreatorContext pretreatorContext, PromotionGiftMatch promotionGiftMatch)
        {
            IDictionary<BasketItem, decimal?> requireDict = new Dictionary<BasketItem, decimal?>();
            foreach (BasketItem basketItem in promotionGiftMatch.RequireDict.Keys)
            {
                decimal? quantity = promotionGiftMatch.RequireDict[basketItem];
                BasketItem splitBasketItem = BasketItemUtil.splitBasketItem(pretreatorContext.DiscountResult, basketItem, quantity);
                requireDict[splitBasketItem] = quantity;
                pretreatorContext.moveToTrg(splitBasketItem);
            }
            promotionGiftMatch.RequireDict = requireDict;

            // Gift lines are split the same way after the required lines, each against the same
            // DiscountResult.
            IDictionary<BasketItem, decimal?> giftDict = new Dictionary<BasketItem, decimal?>();
            foreach (BasketItem basketItem in promotionGiftMatch.GiftDict.Keys)
            {
                decimal? quantity = promotionGiftMatch.GiftDict[basketItem];
                BasketItem splitBasketItem = BasketItemUtil.splitBasketItem(pretreatorContext.DiscountResult, basketItem, quantity);
                giftDict[splitBasketItem] = quantity;
                pretreatorContext.moveToTrg(splitBasketItem);
            }
            promotionGiftMatch.GiftDict = giftDict;
        }

        /// <summary>
        /// Returns how many times the promotion may be applied; without LimitTimes the count is
        /// int.MaxValue. An open promotion coupon replaces that value entirely with the number of
        /// coupons held times couponToTimes, or int.MaxValue when couponToTimes is int.MaxValue.
        /// With no coupon held it is 0, so the loop in tryDoPromotion never runs and tryDoPromotion
        /// returns false. Example: LimitTimes 5, 3 coupons and couponToTimes 2 give 6, not 5.
        /// </summary>
        public override int getStackableTimes(DiscountContext context, DiscountResult result, PromotionRuleConfiguration item, ExpectedMatchingRuleItem expectedItem)
        {
            PromotionGift promotion = (PromotionGift)item;

            int times;
            times = promotion.LimitTimes != null ? promotion.LimitTimes.Value : int.MaxValue;

            if (promotion.isOpenPromotionCoupon())
            {
                int couponSize = context.DiscountCredential.getCouponSize(promotion.PromotionCoupon.Uid);
                if (couponSize > 0)
                {
                    times = promotion.couponToTimes() == int.MaxValue ? int.MaxValue : couponSize * promotion.couponToTimes();
                }
                else
                {
                    times = 0;
                }
            }
            return times;
        }

        /// <summary>
        /// Records one application: a fresh group over a cloned promotion, its use count raised by
        /// the match quantity, and the expected item noted with that quantity when one was given.
        /// Required lines are processed before gift lines, and both use the same group.
        /// </summary>
        private void doPromotionGift(DiscountContext context, DiscountResult result, PromotionGiftMatch promotionGiftMatch, ExpectedMatchingRuleItem expectedRuleItem)
        {
            DiscountCompositeGroup discountCompositeGroup = initDiscountCompositeGroup(context, promotionGiftMatch.Promotion, true);
            discountCompositeGroup.addUseCount(promotionGiftMatch.Quantity);
            if (expectedRuleItem != null)
            {
                discountCompositeGroup.addExpectedRuleItem(new ExpectedMatchedRuleItem(expectedRuleItem, promotionGiftMatch.Quantity));
            }

            processNoneBasketItemDiscount(context, result, promotionGiftMatch.Promotion, discountCompositeGroup, promotionGiftMatch.RequireDict);
            processGiftBasketItemDiscount(context, result, promotionGiftMatch.Promotion, discountCompositeGroup, promotionGiftMatch.GiftDict);
        }

        /// <summary>
        /// Gives each gift line a PROMOTION_GIFT composite in the shared group. The line's total
        /// price and total money, read in Enjoy_Promotion mode, are stored both as the discount
        /// amounts and as the credential amounts, and Discount is set to 0.
        /// </summary>
        private void processGiftBasketItemDiscount(DiscountContext context, DiscountResult result, PromotionGift promotion, DiscountCompositeGroup discountCompositeGroup, IDictionary<BasketItem, decimal?> giftBasketItems)
        {
            IList<BasketItem> tmpBasketItems = new List<BasketItem>();
            foreach (BasketItem basketItem in giftBasketItems.Keys)
            {
                tmpBasketItems.Add(basketItem);
            }

            // The snapshot of keys is walked from last to first, so composites are added in the
            // reverse of dictionary enumeration order.
            for (int index = tmpBasketItems.Count - 1; index >= 0; index--)
            {
                BasketItem basketItem = tmpBasketItems[index];
                decimal? giftPrice = basketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
                decimal? giftMoney = basketItem.getTotalMoney(DiscountMode.Enjoy_Promotion);

                //赠品设置
                DiscountComposite giftDiscountComposite = new DiscountComposite(discountCompositeGroup, basketItem);
                giftDiscountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                giftDiscountComposite.CalculateType = CalculateType.Money;
                giftDiscountComposite.DiscountType = DiscountType.PROMOTION_GIFT;
                // Quantity is taken from the line itself, not from the value stored in the match
                // dictionary.
                giftDiscountComposite.Quantity = basketItem.Quantity;
                giftDiscountComposite.DiscountPrice = giftPrice;
                giftDiscountComposite.Discount = 0;
                giftDiscountComposite.DiscountMoney = giftMoney;
                giftDiscountComposite.CredentialPrice = giftPrice;
                giftDiscountComposite.CredentialMoney = giftMoney;
                basketItem.addDiscountComposite(giftDiscountComposite);
            }
        }


        /// <summary>
        /// Marks each required line as part of the promotion with a NONE composite. Its discount
        /// price and discount money are zero and Discount is 100, while its Enjoy_Promotion total
        /// price and money are kept as the credential amounts. Only the gift lines carry a nonzero
        /// discount money in this group.
        /// </summary>
        private void processNoneBasketItemDiscount(DiscountContext context, DiscountResult result, PromotionGift promotion, DiscountCompositeGroup discountCompositeGroup, IDictionary<BasketItem, decimal?> requireBasketItems)
        {
            IList<BasketItem> tmpBasketItems = new List<BasketItem>();
            foreach (BasketItem basketItem in requireBasketItems.Keys)
            {
                tmpBasketItems.Add(basketItem);
            }

            for (int index = tmpBasketItems.Count - 1; index > -1; index--)
            {
                BasketItem basketItem = tmpBasketItems[index];
                decimal? requirePrice = basketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
                decimal? requireMoney = basketItem.getTotalMoney(DiscountMode.Enjoy_Promotion);


                DiscountComposite requireDiscountComposite = new DiscountComposite(discountCompositeGroup, basketItem);
                requireDiscountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                requireDiscountComposite.CalculateType = CalculateType.Money;
                requireDiscountComposite.DiscountType = DiscountType.NONE;
                requireDiscountComposite.Quantity = basketItem.Quantity;
                requireDiscountComposite.DiscountPrice = 0.0m;
                requireDiscountComposite.Discount = 100.0m;
                requireDiscountComposite.DiscountMoney = 0.0m;
                requireDiscountComposite.CredentialPrice = requirePrice;
                requireDiscountComposite.CredentialMoney = requireMoney;
                basketItem.addDiscountComposite(requireDiscountComposite);
            }
        }

        /// <summary>
        /// Orders promotions by weight, largest first, and keeps ties in their current list order.
        /// </summary>
        public override void sortPromotions(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            IDictionary<PromotionRuleConfiguration, decimal> weights = getSortPromotionRuleWeight(items);
            items.Sort(new PromotionGiftComparator(context, items, weights));
        }

        /// <summary>
        /// Comparator for sortPromotions. List.Sort is not stable, so ties on weight are broken by
        /// each item's index in the list at the time the comparator was built. This keeps
        /// promotions of equal weight in their original relative order.
        /// </summary>
        private class PromotionGiftComparator : IComparer<PromotionRuleConfiguration>
        {
            private IDictionary<PromotionRuleConfiguration, decimal> weights { set; get; }
            private Dictionary<PromotionRuleConfiguration, int> itemDict { set; get; }

            /// <summary>
            /// Every item of the list being sorted gets its starting index here, and the weights
            /// come from the same list, so Compare finds both values for any pair it is handed.
            /// </summary>
            public PromotionGiftComparator(DiscountContext context, List<PromotionRuleConfiguration> items, IDictionary<PromotionRuleConfiguration, decimal> weights)
            {
                this.weights = weights;
                itemDict = new Dictionary<PromotionRuleConfiguration, int>(items.Count);
                for (int index = 0; index < items.Count; index++)
                {
                    itemDict[items[index]] = index;
                }
            }

            public int Compare(PromotionRuleConfiguration l, PromotionRuleConfiguration r)
            {
                decimal lWeight = weights[l];
                decimal rWeight = weights[r];

                // Negating CompareTo gives descending order. Example: weights 2, 5 and
                // decimal.MaxValue sort as MaxValue, 5, 2.
                int result = -1 * lWeight.CompareTo(rWeight);
                if (result == 0)
                {
                    // Subtracting the indices cannot overflow because both are below items.Count.
                    result = itemDict[l] - itemDict[r];
                }
                return result;
            }
        }


        /// <summary>
        /// The weight of each promotion is RequireItemsQuorumQuantity if set, else
        /// MinRequireQuantity, else decimal.MaxValue, so promotions with neither value sort first.
        /// Example: MinRequireQuantity 3 with quorum 4 gives 4, and both null gives
        /// decimal.MaxValue.
        /// </summary>
        private IDictionary<PromotionRuleConfiguration, decimal> getSortPromotionRuleWeight(List<PromotionRuleConfiguration> items)
        {
            IDictionary<PromotionRuleConfiguration, decimal> weights = new Dictionary<PromotionRuleConfiguration, decimal>();
            foreach (PromotionRuleConfiguration config in items)
            {
                // Items are expected to be PromotionGift instances, as loadPromotions returns
                // them.
                PromotionGift promotionGift = config as PromotionGift;
                decimal? minRequireQuantity = promotionGift.MinRequireQuantity;
                if (minRequireQuantity == null)
                {
                    minRequireQuantity = decimal.MaxValue;
                }

                if (promotionGift.RequireItemsQuorumQuantity != null)
                {
                    minRequireQuantity = promotionGift.RequireItemsQuorumQuantity.Value;
                }

                weights[config] = minRequireQuantity.Value;
            }
            return weights;
        }

        /// <summary>
        /// Chooses the matching mode from which fields are set, checked in this order: both
        /// selection-and-count settings, then both quorum quantities, otherwise fixed per-product
        /// gift and required quantities. filterBasketItems and isInScope check the fields in the
        /// same order.
        /// </summary>
        private bool tryMatchPromotionGift(DiscountContext context, PromotionGiftMatch promotionGiftMatch, IList<BasketItem> availableBasketItems, ExpectedMatchingRuleItem discountRuleSelect)
        {
            PromotionGift promotion = promotionGiftMatch.Promotion;
            if (promotion.BasketSelectionAndCount != null && promotion.GiftSelectionAndCount != null)
            {
                return tryMatchPromotionGiftWithSelectionRuleUid(context, promotionGiftMatch, availableBasketItems);
            }
            else if (promotion.GiftItemsQuorumQuantity != null && promotion.RequireItemsQuorumQuantity != null)
            {
                return tryMatchPromotionGiftWithOptionQuantity(context, promotionGiftMatch, availableBasketItems);
            }
            else
            {
                return tryMatchPromotionGiftQuantity(context, promotionGiftMatch, availableBasketItems);
            }
        }

        /// <summary>
        /// Selection-rule mode. Gift and required candidates are each filtered from the full
        /// available list, so one line can be a candidate for both sides, and an empty list on
        /// either side fails at once. Gifts are claimed first; the required pass then sees those
        /// claims through getMatchQuantity and takes only what remains of each line.
        /// </summary>
        private bool tryMatchPromotionGiftWithSelectionRuleUid(DiscountContext context, PromotionGiftMatch promotionGiftMatch, IList<BasketItem> availableBasketItems)
        {
            PromotionGift promotion = promotionGiftMatch.Promotion;
            List<BasketItem> filterResult = filterBasketItemsWithGiftSelectionAndCounts(context, promotion, availableBasketItems);
            if (filterResult.Count <= 0)
            {
                return false;
            }

            List<BasketItem> filterRequireResult = filterBasketItemsWithRequireSelectionAndCounts(context, promotion, availableBasketItems);
            if (filterRequireResult.Count <= 0)
            {
                return false;
            }

            if (!matchGiftSelectionAndCounts(promotionGiftMatch, filterResult, filterRequireResult))
            {
                return false;
            }

            if (!matchRequireSelectionAndCounts(promotionGiftMatch, filterResult, filterRequireResult))
            {
                return false;
            }
            return hasMatchQuantity(promotionGiftMatch);
        }

        /// <summary>
        /// Loads the required-side selection rule for this user and returns the basket lines it
        /// selects.
        /// </summary>
        private List<BasketItem> filterBasketItemsWithRequireSelectionAndCounts(DiscountContext context, PromotionGift promotion, IList<BasketItem> availableBasketItems)
        {
            PromotionProductSelectionRule promotionProductSelectionRule = DataProviderManager.DataProvider.getPromotionProductSelectionRule(promotion.RequireSelectionRuleUid, context.UserId);
            return PromotionProductSelectionFilter.filter(availableBasketItems, promotionProductSelectionRule) as List<BasketItem>;
        }

        /// <summary>
        /// Same as the required-side filter but driven by GiftSelectionRuleUid.
        /// </summary>
        private List<BasketItem> filterBasketItemsWithGiftSelectionAndCounts(DiscountContext context, PromotionGift promotion, IList<BasketItem> availableBasketItems)
        {
            PromotionProductSelectionRule promotionProductSelectionRule = DataProviderManager.DataProvider.getPromotionProductSelectionRule(promotion.GiftSelectionRuleUid, context.UserId);
            return PromotionProductSelectionFilter.filter(availableBasketItems, promotionProductSelectionRule) as List<BasketItem>;
        }

        /// <summary>
        /// Claims RequireSelectionQuantity units across required candidates, walking from the last
        /// line to the first. From each line it takes the smaller of the line's unclaimed quantity
        /// and what is still needed. Lines that are not gift candidates are used first, and
        /// overlapping lines only in the second pass. Example: needing 3, with lines visited
        /// holding 2 and then 5 unclaimed, it takes 2 and then 1 and returns true.
        /// </summary>
        private bool matchRequireSelectionAndCounts(PromotionGiftMatch promotionGiftMatch, List<BasketItem> giftBasketItems, List<BasketItem> requireBasketItems)
        {
            decimal? totalRequireSelectionQuantity = promotionGiftMatch.Promotion.RequireSelectionQuantity;
            for (int index = requireBasketItems.Count - 1; index >= 0; index--)
            {
                BasketItem requireBasketItem = requireBasketItems[index];
                if (giftBasketItems.Contains(requireBasketItem))
                {
                    continue;
                }
                // The unclaimed quantity is the line's quantity minus what this match already
                // holds on it, as gift or as required.
                decimal? remainQty = requireBasketItem.Quantity - promotionGiftMatch.getMatchQuantity(requireBasketItem);
                if (remainQty == 0)
                {
                    continue;
                }
                remainQty = Math.Min(remainQty.Value, totalRequireSelectionQuantity.Value);
                totalRequireSelectionQuantity = totalRequireSelectionQuantity - remainQty;
                promotionGiftMatch.addRequire(requireBasketItem, remainQty.Value);
                if (totalRequireSelectionQuantity == 0)
                {
                    return true;
                }
            }

            // Second pass: lines that are also gift candidates, whose units may already be partly
            // claimed as gifts.
            for (int index = requireBasketItems.Count - 1; index >= 0; index--)
            {
                BasketItem requireBasketItem = requireBasketItems[index];
                if (!giftBasketItems.Contains(requireBasketItem))
                {
                    continue;
                }
                decimal? remainQty = requireBasketItem.Quantity - promotionGiftMatch.getMatchQuantity(requireBasketItem);
                if (remainQty == 0)
                {
                    continue;
                }
                remainQty = Math.Min(remainQty.Value, totalRequireSelectionQuantity.Value);
                totalRequireSelectionQuantity = totalRequireSelectionQuantity - remainQty;
                promotionGiftMatch.addRequire(requireBasketItem, remainQty.Value);
                if (totalRequireSelectionQuantity == 0)
                {
                    return true;
                }
            }

            // Reaching this point means neither pass covered the required total.
            return false;
        }


        /// <summary>
        /// Gift counterpart of matchRequireSelectionAndCounts. It claims GiftSelectionQuantity
        /// units walking gift candidates from first to last, using lines that are not required
        /// candidates first, so lines usable for both sides stay free for the required pass where
        /// possible. It returns true only when the total is fully covered.
        /// </summary>
        private bool matchGiftSelectionAndCounts(PromotionGiftMatch promotionGiftMatch, List<BasketItem> giftBasketItems, List<BasketItem> requireBasketItems)
        {
            decimal? totalGiftSelectionQuantity = promotionGiftMatch.Promotion.GiftSelectionQuantity;
            foreach (BasketItem giftBasketItem in giftBasketItems)
            {
                if (requireBasketItems.Contains(giftBasketItem))
                {
                    continue;
                }

                decimal? remainGiftQty = giftBasketItem.Quantity - promotionGiftMatch.getMatchQuantity(giftBasketItem);
                if (remainGiftQty == 0)
                {
                    continue;
                }
                remainGiftQty = Math.Min(remainGiftQty.Value, totalGiftSelectionQuantity.Value);
                totalGiftSelectionQuantity = totalGiftSelectionQuantity - remainGiftQty;
                promotionGiftMatch.addGift(giftBasketItem, remainGiftQty.Value);
                if (totalGiftSelectionQuantity == 0)
                {
                    return true;
                }
            }

            foreach (BasketItem giftBasketItem in giftBasketItems)
            {
                if (!requireBasketItems.Contains(giftBasketItem))
                {
                    continue;
                }

                decimal? remainGiftQty = giftBasketItem.Quantity - promotionGiftMatch.getMatchQuantity(giftBasketItem);
                if (remainGiftQty == 0)
                {
                    continue;
                }
                remainGiftQty = Math.Min(remainGiftQty.Value, totalGiftSelectionQuantity.Value);
                totalGiftSelectionQuantity = totalGiftSelectionQuantity - remainGiftQty;
                promotionGiftMatch.addGift(giftBasketItem, remainGiftQty.Value);
                if (totalGiftSelectionQuantity == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fixed-quantity mode: lines are grouped by product uid, gift quantities are claimed
        /// first, then required quantities from what each line has left.
        /// </summary>
        private bool tryMatchPromotionGiftQuantity(DiscountContext context, PromotionGiftMatch promotionGiftMatch, IList<BasketItem> availableBasketItems)
        {
            IDictionary<long, IList<BasketItem>> groupItems = BasketItemUtil.groupItemsByProductUid(availableBasketItems);

            if (!matchPromotionGiftQuantity(promotionGiftMatch, groupItems))
            {
                return false;
            }

            if (!matchPromotionRequireQuantity(promotionGiftMatch, groupItems))
            {
                return false;
            }

            return hasMatchQuantity(promotionGiftMatch);
        }

        /// <summary>
        /// Final check shared by all three modes: the match must have claimed at least one required
        /// or gift unit. This rejects a match whose quantity passes succeeded without claiming
        /// anything, for example when the promotion lists no required products and none of its gift
        /// products is in the basket.
        /// </summary>
        private bool hasMatchQuantity(PromotionGiftMatch promotionGiftMatch)
        {
            return promotionGiftMatch.RequireDict.Count > 0 || promotionGiftMatch.GiftDict.Count > 0;
        }

        /// <summary>
        /// For each required product, claims its configured quantity across that product's lines,
        /// capping each take at what is still needed. Example: needing 5, with lines holding 3 and
        /// 4 unclaimed, it claims 3 and then 2. Any product left short fails the whole match.
        /// </summary>
        private bool matchPromotionRequireQuantity(PromotionGiftMatch promotionGiftMatch, IDictionary<long, IList<BasketItem>> groupItems)
        {
            PromotionGift promotion = promotionGiftMatch.Promotion;
            IDictionary<long, decimal> requireItems = promotion.RequireItems;
            foreach (long productUid in requireItems.Keys)
            {
                decimal? requireQuantity = requireItems[productUid];

                IList<BasketItem> requireBasketItems = null;

                // A required product that has no line in the basket fails the match.
                if (!groupItems.TryGetValue(productUid, out requireBasketItems))
                {
                    return false;
                }
                foreach (BasketItem requireBasketItem in requireBasketItems)
                {
                    // Lines in the group are checked against the uid again, and a line of another
                    // product is skipped.
                    if (requireBasketItem.ProductUid != productUid)
                    {
                        continue;
                    }
                    decimal? remainRequireQty = requireBasketItem.Quantity - promotionGiftMatch.getMatchQuantity(requireBasketItem);
                    // The negated comparison also skips a line whose remaining quantity is null,
                    // because a lifted comparison with null is false.
                    if (!(remainRequireQty > 0))
                    {
                        continue;
                    }
                    if (requireQuantity < remainRequireQty)
                    {
                        remainRequireQty = requireQuantity;
                    }
                    promotionGiftMatch.addRequire(requireBasketItem, remainRequireQty);
                    requireQuantity = requireQuantity - remainRequireQty;
                    if (!(requireQuantity > 0))
                    {
                        break;
                    }
                }
                if (requireQuantity > 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Claims each configured gift product's quantity the same way as the required pass, with
        /// one difference. A gift product absent from the basket is skipped rather than failing the
        /// match, while a gift product that is present but short still fails it.
        /// </summary>
        private bool matchPromotionGiftQuantity(PromotionGiftMatch promotionGiftMatch, IDictionary<long, IList<BasketItem>> groupItems)
        {
            PromotionGift promotion = promotionGiftMatch.Promotion;
            IDictionary<long, decimal> giftItems = promotion.GiftItems;
            foreach (long productUid in giftItems.Keys)
            {
                decimal? giftQuantity = giftItems[productUid];

                IList<BasketItem> giftBaksetItems = null;
                if (!groupItems.TryGetValue(productUid, out giftBaksetItems))
                {
                    continue;
                }
                foreach (BasketItem giftBaksetItem in giftBaksetItems)
                {
                    if (giftBaksetItem.ProductUid != productUid)
                    {
                        continue;
                    }
                    decimal? remainGiftQty = giftBaksetItem.Quantity - promotionGiftMatch.getMatchQuantity(giftBaksetItem);
                    if (!(remainGiftQty > 0))
                    {
                        continue;
                    }
                    if (giftQuantity < remainGiftQty)
                    {
                        remainGiftQty = giftQuantity;
                    }
                    // Gift claims go into the same match, so the required pass that follows sees
                    // these units as already taken.
                    promotionGiftMatch.addGift(giftBaksetItem, remainGiftQty);
                    giftQuantity = giftQuantity - remainGiftQty;
                    if (!(giftQuantity > 0))
                    {
                        break;
                    }
                }
                if (giftQuantity > 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Quorum mode. Candidates are narrowed by getPromotionWithOptionBasketItems, then
        /// GiftItemsQuorumQuantity units are claimed as gifts from the front of that list and the
        /// remaining required units from the back of the same list.
        /// </summary>
        private bool tryMatchPromotionGiftWithOptionQuantity(DiscountContext context, PromotionGiftMatch promotionGiftMatch, IList<BasketItem> availableBasketItems)
        {
            availableBasketItems = getPromotionWithOptionBasketItems(context, promotionGiftMatch.Promotion, availableBasketItems);
            if (availableBasketItems.Count <= 0)
            {
                return false;
            }

            if (!matchPromotionGiftWithOptionQuantity(promotionGiftMatch, availableBasketItems))
            {
                return false;
            }

            if (!matchPromotionRequireWithOptionQuantity(promotionGiftMatch, availableBasketItems))
            {
                return false;
            }

            return hasMatchQuantity(promotionGiftMatch);
        }

        /// <summary>
        /// Picks quorum-mode candidates from the required side only. It uses lines whose product is
        /// a key of RequireItems when that map is not empty, otherwise the lines selected by the
        /// required selection rule, and otherwise no lines. The Where branch keeps the input order,
        /// which the front and back passes walk.
        /// </summary>
        private IList<BasketItem> getPromotionWithOptionBasketItems(DiscountContext context, PromotionGift promotion, IList<BasketItem> basketItems)
        {
            IDictionary<long, decimal> requireItems = promotion.RequireItems;
            if (requireItems.Count > 0)
            {
                return basketItems.Where((it) => requireItems.ContainsKey(it.ProductUid)).ToList();
            }
            else if (promotion.RequireSelectionRuleUid != null)
            {
                PromotionProductSelectionRule promotionProductSelectionRule = DataProviderManager.DataProvider.getPromotionProductSelectionRule(promotion.RequireSelectionRuleUid, context.UserId);
                return PromotionProductSelectionFilter.filter(basketItems, promotionProductSelectionRule);
            }
            return new List<BasketItem>();
        }

        private bool matchPromotionRequireWithOptionQuantity(PromotionGiftMatch promotionGiftMatch, IList<BasketItem> basketItems)
        {
            PromotionGift promotion = promotionGiftMatch.Promotion;

            // The required units are RequireItemsQuorumQuantity minus GiftItemsQuorumQuantity, so
            // the quorum counts the gift units too. Example: quorum 3 with 1 gift unit leaves 2 to
            // claim. With lines A(1) and B(2) in that order, the gift pass takes A's unit, and
            // this pass, walking from the back, takes B's 2 units.
            decimal? requireAbleQuantity = promotion.RequireItemsQuorumQuantity - promotion.GiftItemsQuorumQuantity;
            for (int index = basketItems.Count - 1; index >= 0; index--)
            {
                BasketItem requireBasketItem = basketItems[index];
                decimal? matchRequireQuantity = promotionGiftMatch.getMatchQuantity(requireBasketItem);
                decimal? remainRequireQty = requireBasketItem.Quantity - matchRequireQuantity;
                if (!(remainRequireQty > 0))
                {
                    continue;
                }
                if (requireAbleQuantity < remainRequireQty)
                {
                    remainRequireQty = requireAbleQuantity;
                }
                promotionGiftMatch.addRequire(requireBasketItem, remainRequireQty);
                requireAbleQuantity = requireAbleQuantity - remainRequireQty;
                if (!(requireAbleQuantity > 0))
                {
                    break;
                }
            }
            // Success requires the whole required amount to be claimed; running out of lines first
            // fails.
            if (!(requireAbleQuantity > 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Claims GiftItemsQuorumQuantity units as gifts, walking the candidates from the first
        /// line and capping each take at what is still needed; it fails if the lines cannot cover
        /// the amount.
        /// </summary>
        private bool matchPromotionGiftWithOptionQuantity(PromotionGiftMatch promotionGiftMatch, IList<BasketItem> basketItems)
        {
            PromotionGift promotion = promotionGiftMatch.Promotion;

            decimal? giftAbleQuantity = promotion.GiftItemsQuorumQuantity;
            for (int index = 0; index < basketItems.Count; index++)
            {
                BasketItem giftBasketItem = basketItems[index];
                decimal? matchGiftQuantity = promotionGiftMatch.getMatchQuantity(giftBasketItem);
                decimal? remainGiftQty = giftBasketItem.Quantity - matchGiftQuantity;
                if (!(remainGiftQty > 0))
                {
                    continue;
                }
                if (giftAbleQuantity < remainGiftQty)
                {
                    remainGiftQty = giftAbleQuantity;
                }
                promotionGiftMatch.addGift(giftBasketItem, remainGiftQty);
                giftAbleQuantity = giftAbleQuantity - remainGiftQty;
                if (!(giftAbleQuantity > 0))
                {
                    break;
                }
            }
            if (!(giftAbleQuantity > 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops promotions that have no line filterBasketItems would keep and records a BasketItem
        /// reason for each one dropped. The list is walked from the end so that RemoveAt does not
        /// shift entries still to be visited.
        /// </summary>
        public override void filterPromotionsWithBasket(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            for (int index = items.Count - 1; index >= 0; index--)
            {
                PromotionGift promotion = items[index] as PromotionGift;
                IList<BasketItem> filteredBasketItems = filterBasketItems(context, promotion, context.Basket.BasketItems, null);
                if (filteredBasketItems.Count == 0)
                {
                    context.HandlerContext.addPromotionReason(new PromotionReason(promotion, PromotionReasonType.BasketItem));
                    items.RemoveAt(index);
                    continue;
                }
            }
        }
        /// <summary>
        /// Returns the basket lines relevant to the promotion. Lines are first limited to those
        /// that may take this discount model, then narrowed by mode. Selection mode keeps lines
        /// whose product uid appears among the gift or required candidates, quorum mode keeps only
        /// the required-side candidates, and fixed mode keeps lines whose product is a key of
        /// GiftItems or RequireItems.
        /// </summary>
        public override IList<BasketItem> filterBasketItems(DiscountContext context, PromotionRuleConfiguration item, IList<BasketItem> basketItems, ExpectedMatchingRuleItem expectedItem)
        {
            PromotionGift promotion = item as PromotionGift;
            DiscountCompositeGroup compositeGroup = initDiscountCompositeGroup(context, promotion, false);
            basketItems = context.HandlerContext.RuleFilter.basketItemsEnjoyDiscountModel(basketItems, compositeGroup);
            if (basketItems.Count == 0)
            {
                return basketItems;
            }

            if (promotion.BasketSelectionAndCount != null && promotion.GiftSelectionAndCount != null)
            {
                List<long> productUids = new List<long>();
                productUids.AddRange(filterBasketItemsWithGiftSelectionAndCounts(context, promotion, basketItems).Select((i) => i.ProductUid).ToList());
                productUids.AddRange(filterBasketItemsWithRequireSelectionAndCounts(context, promotion, basketItems).Select((i) => i.ProductUid).ToList());
                // Matching by product uid keeps every line of a selected product, including lines
                // the selection rules did not return themselves.
                return basketItems.Where((it) => productUids.Contains(it.ProductUid)).ToList<BasketItem>();
            }
            else if (promotion.GiftItemsQuorumQuantity != null && promotion.RequireItemsQuorumQuantity != null)
            {
                return getPromotionWithOptionBasketItems(context, promotion, basketItems);
            }
            else
            {
                List<long> productUids = new List<long>();
                productUids.AddRange(promotion.GiftItems.Keys.ToList());
                productUids.AddRange(promotion.RequireItems.Keys.ToList());

                return basketItems.Where((it) => productUids.Contains(it.ProductUid)).ToList<BasketItem>();
            }
        }

        /// <summary>
        /// Tells whether a single line belongs to the promotion, using the same three modes as
        /// filterBasketItems but without the enjoy-model check. Selection mode accepts a line
        /// picked by either selection rule, quorum mode only a required-side candidate, and fixed
        /// mode a line whose product is a gift or required key.
        /// </summary>
        public override bool isInScope(DiscountContext context, PromotionRuleConfiguration item, BasketItem basketItem)
        {
            PromotionGift promotion = item as PromotionGift;

            if (promotion.BasketSelectionAndCount != null && promotion.GiftSelectionAndCount != null)
            {
                //指定商品或促销类型
                IList<BasketItem> giftBasketItems = new List<BasketItem> { basketItem };
                giftBasketItems = filterBasketItemsWithGiftSelectionAndCounts(context, promotion, giftBasketItems);
                if (giftBasketItems.Count > 0)
                {
                    return true;
                }

                IList<BasketItem> requireBasketItems = new List<BasketItem> { basketItem };
                requireBasketItems = filterBasketItemsWithRequireSelectionAndCounts(context, promotion, requireBasketItems);
                if (requireBasketItems.Count > 0)
                {
                    return true;
                }
            }
            else if (promotion.GiftItemsQuorumQuantity != null && promotion.RequireItemsQuorumQuantity != null)
            {
                IList<BasketItem> giftBasketItems = new List<BasketItem> { basketItem };
                giftBasketItems = getPromotionWithOptionBasketItems(context, promotion, giftBasketItems);
                if (giftBasketItems.Count > 0)
                {
                    return true;
                }
            }
            else
            {
                IDictionary<long, decimal> giftItems = promotion.GiftItems;
                if (giftItems.ContainsKey(basketItem.ProductUid))
                {
                    return true;
                }

                IDictionary<long, decimal> requireItems = promotion.RequireItems;
                if (requireItems.ContainsKey(basketItem.ProductUid))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Accumulates one application's claims, recording for each basket line how many units are
        /// taken as required and how many as gifts. Quantity is the number of applications the
        /// match stands for, and doPromotionGift passes it to addUseCount.
        /// </summary>
        private class PromotionGiftMatch
        {
            private PromotionGift promotion { set; get; }
            private int quantity { set; get; }
            private IDictionary<BasketItem, decimal?> requireDict = new Dictionary<BasketItem, decimal?>();
            private IDictionary<BasketItem, decimal?> giftDict = new Dictionary<BasketItem, decimal?>();
            public PromotionGiftMatch(PromotionGift promotion, int quantity)
            {
                this.promotion = promotion;
                this.quantity = quantity;
            }

            public void addQuantity(int quantity)
            {
                this.quantity = this.quantity + quantity;
            }

            /// <summary>
            /// Sum of both claims on a line. Every matching pass subtracts it from the line's
            /// quantity, so no unit is claimed twice across the gift and required roles. Example: 1
            /// required plus 2 gift on a line of 4 leaves 1.
            /// </summary>
            public decimal? getMatchQuantity(BasketItem basketItem)
            {
                decimal? result = 0m;
                result = result + getRequireQuantity(basketItem);
                result = result + getGiftQuantity(basketItem);
                return result;
            }

            /// <summary>
            /// Adds to any earlier required claim on the line instead of replacing it; TryGetValue
            /// leaves null when the line has none yet.
            /// </summary>
            public void addRequire(BasketItem basketItem, decimal? quantity)
            {
                decimal? requireQuantity = null;
                requireDict.TryGetValue(basketItem, out requireQuantity);
                requireQuantity = requireQuantity == null ? quantity : requireQuantity + quantity;
                requireDict[basketItem] = requireQuantity;
            }

            /// <summary>
            /// Accumulates gift claims the same way addRequire does for required claims.
            /// </summary>
            public void addGift(BasketItem basketItem, decimal? quantity)
            {
                decimal? giftQuantity = null;
                giftDict.TryGetValue(basketItem, out giftQuantity);
                giftQuantity = giftQuantity == null ? quantity : giftQuantity + quantity;
                giftDict[basketItem] = giftQuantity;
            }

            /// <summary>
            /// Returns 0 for a line with no required claim, so getMatchQuantity can add it without
            /// a null result.
            /// </summary>
            public decimal? getRequireQuantity(BasketItem basketItem)
            {
                decimal? requireQuantity = null;
                requireDict.TryGetValue(basketItem, out requireQuantity);
                return requireQuantity == null ? 0 : requireQuantity;
            }

            public decimal? getGiftQuantity(BasketItem basketItem)
            {
                decimal? giftQuantity = null;
                giftDict.TryGetValue(basketItem, out giftQuantity);
                return giftQuantity == null ? 0 : giftQuantity;
            }


            /// <summary>
            /// splitAvailableBasketItems replaces both dictionaries with ones keyed by the split
            /// lines.
            /// </summary>
            public IDictionary<BasketItem, decimal?> GiftDict
            {
                get { return giftDict; }
                set { giftDict = value; }
            }
            public IDictionary<BasketItem, decimal?> RequireDict
            {
                get { return requireDict; }
                set { requireDict = value; }
            }

            public int Quantity
            {
                set { quantity = value; }
                get { return quantity; }
            }

            public PromotionGift Promotion
            {
                set { promotion = value; }
                get { return promotion; }
            }
        }
    }
}
