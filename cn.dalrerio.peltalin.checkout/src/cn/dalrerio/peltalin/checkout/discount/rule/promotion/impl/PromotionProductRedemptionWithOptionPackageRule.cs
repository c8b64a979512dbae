/*
 * Applies a redemption promotion. After threshold items that are not redeemed reach
 * RequireTotalAmount, the customer takes the products of every option package for RedemptionPrice
 * per round. tryDoPromotion finds the threshold items, builds redemption rounds through the nested
 * selection helpers and, when DoPromotion is set, splits the chosen basket items and attaches
 * discount composites. The selection loop keeps its state in a PromotionSelector. It retries with
 * a lower round limit, or holds some selected items back as consumption, until the remaining
 * threshold money covers the requirement. sortPromotions and filterPromotionsWithBasket prepare
 * the configurations beforehand by ordering and trimming each package's redemption entries against
 * the basket.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.util;
using System.Linq;

namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion.impl
{
    public class PromotionProductRedemptionWithOptionPackageRule : PromotionDSLRule
    {
        /// <summary>
        /// Each construction passes the new instance to DiscountRegistrator.addRule, so every
        /// instance created is offered to the registrator.
        /// </summary>
        public PromotionProductRedemptionWithOptionPackageRule()
        {
            DiscountRegistrator.Instance.addRule(this);
        }

        public override DiscountModelType getDiscountModelType()
        {
            return DiscountModelType.PROMOTION_PRODUCT_REDEMPTION;
        }

        public override List<PromotionRuleConfiguration> loadPromotions(int? userId, DateTime? date, long? promotionCouponUid)
        {
            IList<PromotionProductRedemptionGroup> promotions = DataProviderManager.DataProvider.getPromotionProductRedemptionGroups(userId, date, promotionCouponUid);
            // Cast only re-types the entries. The later casts back to
            // PromotionProductRedemptionGroup in this class rely on the provider returning that
            // type.
            return promotions.Cast<PromotionRuleConfiguration>().ToList();
        }

        public override DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context, PromotionRuleConfiguration promotion, bool clonePromotion = false)
        {
            // tryDoPromotion passes true, so the group attached to basket items holds its own copy
            // of the configuration. filterBasketItems passes false because its group is only used
            // to query the rule filter.
            DiscountModel discountModel = new DiscountModel(getDiscountModelType(), clonePromotion ? promotion.Clone<PromotionProductRedemptionGroup>() : promotion);
            DiscountCompositeGroup discountCompositeGroup = new DiscountCompositeGroup(discountModel);
            if (promotion.PromotionRule.EnjoyCustomerDiscount)
            {
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.CUSTOMER_DISCOUNT));
            }

            // The same per-user switch makes filterRedemptionProducts skip items that already
            // carry a combo discount, so the two behaviours are turned on together.
            if (DiscountSwitch.redemptionSuperPromotion(context.UserId))
            {
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_GIFT));
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_COMBO));
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_PRODUCT_HALF_PRICE));
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_PRODUCT_DISCOUNT));
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_GRADIENT_DISCOUNT));
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_CASH_BACK));
            }
            return discountCompositeGroup;
        }

        public override int getStackableTimes(DiscountContext context, DiscountResult result, PromotionRuleConfiguration item, ExpectedMatchingRuleItem expectedItem)
        {
            // One redemption group counts as a single stackable application. The number of rounds
            // is recorded separately through addUseCount in tryDoPromotion.
            return 1;
        }

        public override bool tryDoPromotion(DiscountPretreatorContext pretreatorContext)
        {
            DiscountContext context = pretreatorContext.DiscountContext;
            DiscountResult result = pretreatorContext.DiscountResult;
            PromotionProductRedemptionGroup promotionProductRedemptionGroup = pretreatorContext.PromotionRule as PromotionProductRedemptionGroup;
            IList<BasketItem> basketItems = pretreatorContext.BasketItems;
            ExpectedMatchingRuleItem expectedItem = pretreatorContext.ExpectedRuleItem;

            PromotionProductSelectionRule promotionProductSelectionRule = DataProviderManager.DataProvider.getPromotionProductSelectionRule(promotionProductRedemptionGroup.PromotionProductSelectionRuleUid, context.UserId);

            // These threshold items are the only ones whose unredeemed money counts toward
            // RequireTotalAmount.
            IList<BasketItem> availableBasketItems = PromotionProductSelectionFilter.filter(basketItems, promotionProductSelectionRule);
            if (availableBasketItems == null || availableBasketItems.Count <= 0)
            {
                context.HandlerContext.addPromotionReason(result, new PromotionReason(promotionProductRedemptionGroup, PromotionReasonType.BasketItem));
                return false;
            }

            // Candidates come from the whole basket, not the threshold subset, so one item can
            // serve both roles. getConsumeProducts and parseToConsumeProduct split its quantity
            // between the two.
            IList<BasketItem> redemptionCandidateItems = filterRedemptionProducts(context, basketItems);
            
            IDictionary<long, IList<BasketItem>> redemptionCandidatesByProduct = BasketItemUtil.groupItemsByProductUid(redemptionCandidateItems);
            // Yields one SortData per redemption round, or null when no arrangement leaves enough
            // threshold money.
            IList<SortData<BasketItem, SelectBasketItem>> redemptionProducts = getRedemptionProducts(context, result, promotionProductRedemptionGroup, redemptionCandidatesByProduct, availableBasketItems);
            if (redemptionProducts == null || redemptionProducts.Count <= 0)
            {
                context.HandlerContext.addPromotionReason(result, new PromotionReason(promotionProductRedemptionGroup, PromotionReasonType.BasketItem));
                return false;
            }

            // With DoPromotion false the method only reports whether the promotion can apply and
            // changes nothing in the basket.
            if (pretreatorContext.DoPromotion)
            {
                DiscountCompositeGroup discountCompositeGroup = initDiscountCompositeGroup(context, promotionProductRedemptionGroup, true);
                // The use count equals the number of rounds, for example 2 when two complete sets
                // of option packages were chosen.
                discountCompositeGroup.addUseCount(redemptionProducts.Count);
                if (expectedItem != null)
                {
                    discountCompositeGroup.addExpectedRuleItem(new ExpectedMatchedRuleItem(expectedItem, 1));
                }
                // Consume quantities are worked out before any splitting, from the original
                // threshold quantities minus every round's redemption use.
                IList<SelectBasketItem> consumeProducts = getConsumeProducts(availableBasketItems, redemptionProducts);
                foreach (SortData<BasketItem, SelectBasketItem> srd in redemptionProducts)
                {
                    addBasketItemRedemptionDiscounts(pretreatorContext, srd.getDatas(), discountCompositeGroup);
                }
                addBasketItemNormalDiscounts(pretreatorContext, consumeProducts, discountCompositeGroup);
            }

            return true;
        }

        /// <summary>
        /// With the switch off, all items are candidates and are returned in a new list. With it
        /// on, items that already hold a PROMOTION_COMBO discount are left out.
        /// </summary>
        private IList<BasketItem> filterRedemptionProducts(DiscountContext context, IList<BasketItem> basketItems)
        {
            if (!DiscountSwitch.redemptionSuperPromotion(context.UserId))
            {
                return new List<BasketItem>(basketItems);
            }

            IList<BasketItem> result = new List<BasketItem>();
            foreach (BasketItem bi in basketItems)
            {
                if (bi.hasDiscountType(DiscountType.PROMOTION_COMBO))
                {
                    continue;
                }

                result.Add(bi);
            }
            return result;
        }

        /// <summary>
        /// Merges several selection lists into one entry per basket item by summing UseQuantity.
        /// For example, lists holding 1 and 2 of the same item yield a single selection of 3. New
        /// SelectBasketItem objects are built, so the inputs are not changed.
        /// </summary>
        private IList<SelectBasketItem> getRedemptionProducts(IList<IList<SelectBasketItem>> redemptionProductMutil)
        {
            SortData<BasketItem, SelectBasketItem> selectBasketItemGroup = new SortData<BasketItem, SelectBasketItem>();
            foreach (IList<SelectBasketItem> selectBasketItems in redemptionProductMutil)
            {
                foreach (SelectBasketItem sbi in selectBasketItems)
                {
                    SelectBasketItem oldSbi = selectBasketItemGroup.getData(sbi.BasketItem);
                    if (oldSbi == null)
                    {
                        oldSbi = new SelectBasketItem(sbi.BasketItem, 0M);
                        selectBasketItemGroup.addData(sbi.BasketItem, oldSbi);
                    }
                    oldSbi.addUseQuantity(sbi.UseQuantity);
                }
            }
            return selectBasketItemGroup.getDatas();
        }

        /// <summary>
        /// Keeps, per threshold item, the quantity left after all rounds. For example, quantity 5
        /// with 2 and 1 redeemed in two rounds leaves 2. Items left with zero or a null quantity
        /// are dropped, because the comparison with 0 is then false.
        /// </summary>
        private IList<SelectBasketItem> getConsumeProducts(IList<BasketItem> consumeBasketItems, IList<SortData<BasketItem, SelectBasketItem>> redemptionProductMutil)
        {
            IList<SelectBasketItem> selectBasketItems = new List<SelectBasketItem>();
            foreach (BasketItem bi in consumeBasketItems)
            {
                decimal? useQuantity = bi.Quantity - getUseQuantity(bi, redemptionProductMutil);
                if (!(useQuantity > 0))
                {
                    continue;
                }
                SelectBasketItem sbi = new SelectBasketItem(bi, useQuantity);
                selectBasketItems.Add(sbi);
            }
            return selectBasketItems;
        }

        /// <summary>
        /// Searches for a set of rounds whose leftover threshold money reaches RequireTotalAmount.
        /// Each pass rebuilds the rounds from scratch, while selector.LimitTimes and
        /// selector.ConsumeProducts carry what earlier passes learned.
        /// </summary>
        private IList<SortData<BasketItem, SelectBasketItem>> getRedemptionProducts(DiscountContext context,
            DiscountResult result,
            PromotionProductRedemptionGroup promotionProductRedemptionGroup,
            IDictionary<long, IList<BasketItem>> availableBasketItems,
            IList<BasketItem> consumeBasketItems)
        {

            PromotionSelector selector = new PromotionSelector();
            // Sets the starting round limit before the first pass. If this limit is 0, no round is
            // built and the method returns null.
            initLimitTimes(promotionProductRedemptionGroup, consumeBasketItems, selector);

            while (true)
            {
                IList<SortData<BasketItem, SelectBasketItem>> redemptionProductMutil = getRedemptionProductMutil(context, result, promotionProductRedemptionGroup, availableBasketItems, selector);

                if (redemptionProductMutil == null || redemptionProductMutil.Count <= 0)
                {
                    return null;
                }

                // Money of threshold items not used by any round in this pass.
                decimal? consumeTotalAmount = getConsumeAmount(consumeBasketItems, redemptionProductMutil, promotionProductRedemptionGroup);

                // In whole-multiple mode, too many rounds for the leftover money lowers the limit
                // by one and starts a new pass.
                if (resetLimitTimes(promotionProductRedemptionGroup, selector, redemptionProductMutil.Count, consumeTotalAmount))
                {
                    continue;
                }

                decimal ? remainRequireTotalAmount = promotionProductRedemptionGroup.RequireTotalAmount - consumeTotalAmount;

                // A null remainder also lands here, since null > 0 is false.
                if (!(remainRequireTotalAmount > 0))
                {
                    return redemptionProductMutil;
                }

                // Moves enough round-selected threshold quantity into ConsumeProducts to cover the
                // shortfall. Those quantities are then excluded when the next pass rebuilds the
                // rounds. If even all such items cannot cover it, the search gives up.
                if (!parseToConsumeProduct(redemptionProductMutil, selector.ConsumeProducts, consumeBasketItems, remainRequireTotalAmount))
                {
                    break;
                }
            }

            return null;
        }

        /// <summary>
        /// Only applies to whole-multiple promotions with at least two rounds. Each round needs a
        /// full RequireTotalAmount of leftover money. For example, 3 rounds with leftover 250 and
        /// requirement 100 allow 2, so the limit becomes 2 and true requests another pass.
        /// </summary>
        private bool resetLimitTimes(PromotionProductRedemptionGroup promotion, PromotionSelector selector, int useTimes, decimal? consumeTotalAmount)
        {
            if (useTimes <= 1)
            {
                return false;
            }

            if (!promotion.IsWholeMulti.HasValue || !promotion.IsWholeMulti.Value)
            {
                return false;
            }

            // decimal.ToInt32 truncates toward zero, so 299/100 gives 2 allowed rounds.
            int maxUseTimes = (consumeTotalAmount == 0 && consumeTotalAmount != null) ? 0 : decimal.ToInt32((decimal)(consumeTotalAmount / promotion.RequireTotalAmount));
            if (useTimes > maxUseTimes)
            {
                // The limit drops by one per pass, not straight to maxUseTimes. Each smaller pass
                // frees items and can raise the leftover money.
                selector.LimitTimes = useTimes - 1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts from the configured LimitTimes, defaulting to 1. In whole-multiple mode it is
        /// capped by how many full requirements the threshold items' total money covers. For
        /// example, limit 5 with total 320 and requirement 100 gives 3.
        /// </summary>
        private void initLimitTimes(PromotionProductRedemptionGroup promotion, IList<BasketItem> consumeBasketItems, PromotionSelector selector)
        {
            selector.LimitTimes = !promotion.LimitTimes.HasValue ? 1 : promotion.LimitTimes.Value;

            decimal? totalAmount;
            if (!promotion.IsWholeMulti.HasValue || !promotion.IsWholeMulti.Value)
            {
                return;
            }

            totalAmount = BasketItemUtil.totalMoney(DiscountMode.Enjoy_Promotion, consumeBasketItems);
            // A zero total keeps the configured limit rather than setting it to 0.
            if (totalAmount == 0 && totalAmount != null)
            {
                return;
            }

            int limitTimesMax = decimal.ToInt32((decimal)(totalAmount / promotion.RequireTotalAmount));
            if (selector.LimitTimes <= limitTimesMax)
            {
                return;
            }
            selector.LimitTimes = limitTimesMax;
        }

        /// <summary>
        /// Takes items back from the rounds to count as consumption, starting with the last round
        /// and the last item in each. For example, with 30 remaining, an item priced 12 selected
        /// twice needs ceil(2.5)=3, so both units move and 6 remains. A next item priced 10 with
        /// quantity 1 needs ceil(0.6)=1, so it is trimmed to 1 and the method returns true.
        /// </summary>
        private bool parseToConsumeProduct(IList<SortData<BasketItem, SelectBasketItem>> redemptionProductMutil, SortData<BasketItem, SelectBasketItem> consumeProducts, IList<BasketItem> consumeBasketItems, decimal? remainRequireTotalAmount)
        {
            int minUseCount = 1;
            //大的倍数开始
            for (int i = redemptionProductMutil.Count - 1; i >= 0; i--)
            {
                IList<SelectBasketItem> selectBasketItems = redemptionProductMutil[i].getDatas();
                for (int j = selectBasketItems.Count - 1; j >= 0; j--)
                {
                    SelectBasketItem sbi = selectBasketItems[j];
                    // Only items that are also threshold items add consumption money, so other
                    // redemption items are never moved.
                    if (!consumeBasketItems.Contains(sbi.BasketItem))
                    {
                        continue;
                    }

                    decimal? unitPrice = sbi.BasketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
                    // The ceiling keeps as many decimal places as the selected quantity, so
                    // whole-unit quantities round up to whole units.
                    int decimalDigit = NumberUtil.getDecimalDigit(sbi.UseQuantity);

                    decimal? count;
                    if (unitPrice.Value.CompareTo(0) != 0)
                    {
                        count = NumberUtil.ceiling(remainRequireTotalAmount / unitPrice, decimalDigit);
                    }
                    else
                    {
                        // A zero price cannot reduce the remainder. Taking one unit avoids
                        // dividing by zero.
                        count = minUseCount;
                    }

                    // This item alone covers the rest. It is trimmed to the needed count and
                    // stored as handed in, not as a copy.
                    if (sbi.UseQuantity.GetValueOrDefault().CompareTo(count) >= 0)
                    {
                        sbi.UseQuantity = count;
                        addSelectBasketItem(sbi, consumeProducts);
                        return true;
                    }

                    addSelectBasketItem(sbi, consumeProducts);

                    // The remainder drops by the rounded line money of the whole selected
                    // quantity, matching how getConsumeAmount rounds lines.
                    remainRequireTotalAmount = remainRequireTotalAmount - NumberUtil.getMoneyAfterRound(unitPrice * sbi.UseQuantity);

                    if (!(remainRequireTotalAmount > 0))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds rounds one at a time up to LimitTimes. Each call sees the rounds already built,
        /// so their quantities are not reused. Building stops at the first round that cannot be
        /// filled.
        /// </summary>
        private IList<SortData<BasketItem, SelectBasketItem>> getRedemptionProductMutil(DiscountContext context, DiscountResult result, PromotionProductRedemptionGroup promotionProductRedemptionGroup, IDictionary<long, IList<BasketItem>> availableBasketItems, PromotionSelector selector)
        {
            IList<SortData<BasketItem, SelectBasketItem>> redemptionProductMutil = new List<SortData<BasketItem, SelectBasketItem>>();
            for (int i = 0; i < selector.LimitTimes; i++)
            {
                SortData<BasketItem, SelectBasketItem> redemptionProducts = getRedemptionProducts(context, promotionProductRedemptionGroup, availableBasketItems, selector.ConsumeProducts, redemptionProductMutil);
                if (redemptionProducts == null || redemptionProducts.getDatas().Count <= 0)
                {
                    break;
                }
                redemptionProductMutil.Add(redemptionProducts);
            }
            return redemptionProductMutil;
        }

        /// <summary>
        /// A round needs every option package satisfied. Packages share redemptionProducts, so
        /// quantity taken by one package is unavailable to the next. One unfillable package voids
        /// the whole round.
        /// </summary>
        private SortData<BasketItem, SelectBasketItem> getRedemptionProducts(
            DiscountContext context,
            PromotionProductRedemptionGroup promotionProductRedemptionGroup,
            IDictionary<long, IList<BasketItem>> availableBasketItems,
            SortData<BasketItem, SelectBasketItem> consumeProducts,
            IList<SortData<BasketItem, SelectBasketItem>> redemptionProductMutil)
        {

            SortData<BasketItem, SelectBasketItem> redemptionProducts = new SortData<BasketItem, SelectBasketItem>();
            foreach (PromotionOptionPackage promotionOptionPackage in promotionProductRedemptionGroup.PromotionOptionPackages)
            {
                if (!addOptionPackageProducts(context, availableBasketItems, promotionOptionPackage, redemptionProductMutil, redemptionProducts, consumeProducts))
                {
                    return null;
                }
            }
            return redemptionProducts;
        }

        /// <summary>
        /// Splits each basket item down to the selected quantity and moves the split part through
        /// moveToTrg. The composites added afterwards then land on exactly the selected units.
        /// </summary>
        private IList<BasketItem> splitAvailableBasketItems(DiscountPretreatorContext pretreatorContext, IList<SelectBasketItem> selectBasketItems)
        {
            IList<BasketItem> result = new List<BasketItem>();
            foreach (SelectBasketItem sbi in selectBasketItems)
            {
                BasketItem splitBasketItem = BasketItemUtil.splitBasketItem(pretreatorContext.DiscountResult, sbi.BasketItem, sbi.UseQuantity);
                pretreatorContext.moveToTrg(splitBasketItem);
                result.Add(splitBasketItem);
            }
            return result;
        }

        /// <summary>
        /// Marks the consumed threshold units as taken by this promotion with a neutral composite:
        /// discount type NONE, rate 100, no discount money. Their price is unchanged.
        /// </summary>
        private void addBasketItemNormalDiscounts(DiscountPretreatorContext pretreatorContext, IList<SelectBasketItem> consumeProducts,
            DiscountCompositeGroup discountCompositeGroup)
        {
            IList<BasketItem> availableBasketItems = splitAvailableBasketItems(pretreatorContext, consumeProducts);
            for (int i = availableBasketItems.Count - 1; i >= 0; i--)
            {
                BasketItem bi = availableBasketItems[i];
                DiscountComposite discountComposite = new DiscountComposite(discountCompositeGroup, bi);
                discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                discountComposite.CalculateType = CalculateType.MoneyAfter;
                discountComposite.DiscountType = DiscountType.NONE;
                discountComposite.Quantity = bi.Quantity;

                discountComposite.DiscountPrice = 0M;
                discountComposite.Discount = 100M;
                discountComposite.DiscountMoney = 0M;

                discountComposite.CredentialPrice = bi.getTotalPrice(DiscountMode.Enjoy_Promotion);
                discountComposite.CredentialMoney = bi.getTotalMoney(DiscountMode.Enjoy_Promotion);

                bi.addDiscountComposite(discountComposite);
            }
        }

        /// <summary>
        /// Spreads the round's discount over its split items so that the round's total falls to
        /// RedemptionPrice. For example, items worth 60 and 40 with RedemptionPrice 30 give a
        /// discount of 70. The 40 item gets round(70*0.4)=28 and the 60 item gets the remaining 42,
        /// so both end at rate 30.
        /// </summary>
        private void addBasketItemRedemptionDiscounts(DiscountPretreatorContext pretreatorContext, IList<SelectBasketItem> redemptionProducts, DiscountCompositeGroup discountCompositeGroup)
        {
            IList<BasketItem> basketItems = splitAvailableBasketItems(pretreatorContext, redemptionProducts);
            PromotionProductRedemptionGroup rule = pretreatorContext.PromotionRule as PromotionProductRedemptionGroup;
            decimal? totalReceiveAmount = BasketItemUtil.totalMoney(DiscountMode.Enjoy_Promotion, basketItems);
            // A null RedemptionPrice counts as 0, making the whole round free.
            decimal? remainderAmount = totalReceiveAmount - rule.RedemptionPrice.GetValueOrDefault();

            //重新计算所有item的总价,折扣后总价和折扣金额,防止金额舍入出现的金额不一致问题
            decimal? pretreatTotalMoney = remainderAmount;
            for (int i = basketItems.Count - 1; i >= 0; i--)
            {
                BasketItem bi = basketItems[i];
                decimal? originalMoney = bi.getTotalMoney(DiscountMode.Enjoy_Promotion);
                decimal? originalPrice = bi.getTotalPrice(DiscountMode.Enjoy_Promotion);
                decimal? discountMoney = null;
                if (i == 0)
                {
                    //最后一个分配剩下的折扣金额
                    discountMoney = pretreatTotalMoney;
                }
                else
                {
                    // Each share is rounded separately, so index 0 takes whatever is left and the
                    // shares always sum exactly to remainderAmount.
                    discountMoney = totalReceiveAmount.GetValueOrDefault() != 0 ? NumberUtil.getMoneyAfterRound(remainderAmount * (originalMoney / totalReceiveAmount)) : 0M;
                    pretreatTotalMoney = pretreatTotalMoney - discountMoney;
                }

                DiscountComposite discountComposite = new DiscountComposite(discountCompositeGroup, bi);
                discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                discountComposite.CalculateType = CalculateType.MoneyAfter;
                discountComposite.DiscountType = DiscountType.PROMOTION_PRODUCT_REDEMPTION;
                discountComposite.Quantity = bi.Quantity;
                // A rate of 100 means full price. Items with zero money keep that rate instead of
                // dividing by zero.
                discountComposite.Discount = originalMoney.GetValueOrDefault() != 0 ? NumberUtil.getRateAfterRound(100M - (discountMoney / originalMoney * 100M)) : 100M;
                discountComposite.DiscountMoney = discountMoney;
                // The discount per unit is derived from the rounded unit price after discount, not
                // from discountMoney/Quantity.
                discountComposite.DiscountPrice = originalPrice - NumberUtil.getPriceAfterRound((originalMoney - discountMoney) / bi.Quantity);
                discountComposite.CredentialPrice = originalPrice;
                discountComposite.CredentialMoney = originalMoney;
                bi.addDiscountComposite(discountComposite);
            }
        }

        /// <summary>
        /// Sums, per threshold item, the price times the quantity left after all rounds, rounding
        /// each line before adding it. Fully redeemed items contribute 0.
        /// </summary>
        private decimal? getConsumeAmount(IList<BasketItem> availableBasketItems, IList<SortData<BasketItem, SelectBasketItem>> redemptionProducts, PromotionProductRedemptionGroup promotionProductRedemptionGroup)
        {
            //解析实际消费产品
            decimal? consumeAmount = 0M;
            foreach (BasketItem bi in availableBasketItems)
            {
                decimal? useQuantity = getUseQuantity(bi, redemptionProducts);
                decimal ? lineConsumeMoney;
                decimal? price = bi.getTotalPrice(DiscountMode.Enjoy_Promotion);
                decimal ? consumeQuantity = bi.Quantity - useQuantity;
                lineConsumeMoney = NumberUtil.getMoneyAfterRound(price * consumeQuantity);
                consumeAmount = consumeAmount + lineConsumeMoney;
            }
            return consumeAmount;
        }

        /// <summary>
        /// Collects, in the package's entry order, every basket item of each listed product that
        /// still has free quantity. It then tries to fill OptionQuantity from these candidates.
        /// Only a successful match is added to the round.
        /// </summary>
        private bool addOptionPackageProducts(DiscountContext context, IDictionary<long, IList<BasketItem>> availableBasketItems,
            PromotionOptionPackage promotionOptionPackage,
            IList<SortData<BasketItem, SelectBasketItem>> redemptionProductMutil,
            SortData<BasketItem, SelectBasketItem> redemptionProducts,
            SortData<BasketItem, SelectBasketItem> consumeProducts)
        {

            IList<SelectBasketItem> splitBasketItems = new List<SelectBasketItem>();
            foreach (PromotionProductRedemptionNew prr in promotionOptionPackage.PromotionProductRedemptions)
            {
                IList<BasketItem> basketItems;
                if(!availableBasketItems.TryGetValue(prr.ProductUid,out basketItems))
                {
                    continue;
                }
                if (basketItems.Count <= 0)
                {
                    continue;
                }
                for (int i = basketItems.Count - 1; i >= 0; i--)
                {
                    BasketItem basketItem = basketItems[i];
                    // Free quantity excludes earlier rounds, this round's earlier packages and the
                    // units held back as consumption.
                    decimal? availableQuantity = getAvailableQuantity(basketItem, redemptionProductMutil, redemptionProducts, consumeProducts);
                    if (availableQuantity.GetValueOrDefault() == 0)
                    {
                        continue;
                    }

                    SelectBasketItem sbi = new SelectBasketItem(basketItem, availableQuantity);
                    splitBasketItems.Add(sbi);
                }
            }

            // Because sortPromotions orders entries by ascending weight, lower-weighted products
            // are offered first here.
            IList<SelectBasketItem> matchSheme = addOptionPackageSplitProducts(promotionOptionPackage.OptionQuantity, splitBasketItems);
            if (matchSheme != null)
            {
                addRedemptionProducts(matchSheme, redemptionProducts);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills optionQuantity greedily in list order and trims the last candidate to fit exactly.
        /// For example, option 3 with candidates 2 and 2 takes 2, then trims the second to 1. If
        /// the candidates run out before the total is reached, including when the list is empty,
        /// the result is null.
        /// </summary>
        private IList<SelectBasketItem> addOptionPackageSplitProducts(decimal? optionQuantity, IList<SelectBasketItem> splitBasketItems)
        {
            IList<SelectBasketItem> matchSheme = new List<SelectBasketItem>();
            for (int i = 0; i <= splitBasketItems.Count - 1; i++)
            {
                SelectBasketItem oi = splitBasketItems[i];
                decimal? total = getTotalAvailableBasketItems(matchSheme);
                if (oi.UseQuantity + total < optionQuantity)
                {
                    matchSheme.Add(oi);
                }
                else if (oi.UseQuantity + total == optionQuantity)
                {
                    matchSheme.Add(oi);
                    return matchSheme;
                }
                else
                {
                    oi.UseQuantity = optionQuantity - total;
                    matchSheme.Add(oi);
                    return matchSheme;
                }
            }
            return null;
        }

        /// <summary>
        /// Merges each matched selection into the round, so one basket item chosen by two packages
        /// becomes a single entry with the summed quantity.
        /// </summary>
        private void addRedemptionProducts(IList<SelectBasketItem> matchSheme, SortData<BasketItem, SelectBasketItem> redemptionProducts)
        {
            foreach (SelectBasketItem sbi in matchSheme)
            {
                addSelectBasketItem(sbi, redemptionProducts);
            }
        }

        /// <summary>
        /// The first selection for a basket item is stored as given. Later ones only add their
        /// UseQuantity to it, so the stored object's quantity grows.
        /// </summary>
        private void addSelectBasketItem(SelectBasketItem tgSelectBasketItem, SortData<BasketItem, SelectBasketItem> selectBasketItems)
        {
            SelectBasketItem selectBasketItem = selectBasketItems.getData(tgSelectBasketItem.BasketItem);
            if (selectBasketItem == null)
            {
                selectBasketItems.addData(tgSelectBasketItem.BasketItem, tgSelectBasketItem);
            }
            else
            {
                selectBasketItem.UseQuantity = selectBasketItem.UseQuantity + tgSelectBasketItem.UseQuantity;
            }
        }

        /// <summary>
        /// For example, quantity 5 with 2 in earlier rounds, 1 in this round and 1 held for
        /// consumption leaves 1.
        /// </summary>
        private decimal? getAvailableQuantity(BasketItem basketItem, IList<SortData<BasketItem, SelectBasketItem>> redemptionProductMutil, SortData<BasketItem, SelectBasketItem> redemptionProducts, SortData<BasketItem, SelectBasketItem> consumeProducts)
        {
            decimal? availableQuantity = basketItem.Quantity;
            availableQuantity = availableQuantity - getUseQuantity(basketItem, redemptionProductMutil) - getUseQuantity(basketItem, redemptionProducts) - getUseQuantity(basketItem, consumeProducts);
            return availableQuantity;
        }

        private decimal? getUseQuantity(BasketItem basketItem, IList<SortData<BasketItem, SelectBasketItem>> selectBasketItemGroup)
        {
            // An empty group list yields 0.
            decimal? useQuantity = 0;
            foreach (SortData<BasketItem, SelectBasketItem> selectBasketItems in selectBasketItemGroup)
            {
                useQuantity = useQuantity + getUseQuantity(basketItem, selectBasketItems);
            }
            return useQuantity;
        }

        private decimal? getUseQuantity(BasketItem basketItem, SortData<BasketItem, SelectBasketItem> selectBasketItems)
        {
            // A basket item without a selection counts as 0 used.
            SelectBasketItem selectBasketItem = selectBasketItems.getData(basketItem);
            if (selectBasketItem == null)
            {
                return 0M;
            }
            return selectBasketItem.UseQuantity;
        }

        /// <summary>
        /// Sum of selected quantities. A null list counts as 0.
        /// </summary>
        private decimal? getTotalAvailableBasketItems(IList<SelectBasketItem> availableBasketItems)
        {
            decimal? count = 0;
            if (availableBasketItems == null)
            {
                return count;
            }
            foreach (SelectBasketItem sbi in availableBasketItems)
            {
                count = count + sbi.UseQuantity;
            }
            return count;
        }

        /// <summary>
        /// Copies the list itself, while the SelectBasketItem objects inside are shared with the
        /// source. A null source gives an empty list.
        /// </summary>
        private IList<SelectBasketItem> copySheme(IList<SelectBasketItem> sheme)
        {
            IList<SelectBasketItem> result = new List<SelectBasketItem>();
            if (sheme == null)
            {
                return result;
            }
            foreach (SelectBasketItem sbi in sheme)
            {
                result.Add(sbi);
            }
            return result;
        }

        /// <summary>
        /// Maps each product uid to the original total price of its first basket item. Later items
        /// with the same uid are ignored.
        /// </summary>
        private Dictionary<long, decimal> getWeight(IList<BasketItem> basketItems)
        {
            Dictionary<long, decimal> result = new Dictionary<long, decimal>();
            foreach (BasketItem bi in basketItems)
            {
                if (result.ContainsKey(bi.ProductUid))
                {
                    continue;
                }
                result[bi.ProductUid] = bi.getTotalOriginalPrice(DiscountMode.Enjoy_Promotion).Value;
            }
            return result;
        }

        /// <summary>
        /// Orders redemption entries by ascending weight, then by their position in the list as
        /// built, so equal weights keep their configured order. List.Sort is not stable on its own.
        /// </summary>
        private class PromotionProductRedemptionComparator : IComparer<PromotionProductRedemptionNew>
        {
            private Dictionary<long, decimal> weight;
            private Dictionary<PromotionProductRedemptionNew, int> redemptionDict;

            public PromotionProductRedemptionComparator(Dictionary<long, decimal> weight, IList<PromotionProductRedemptionNew> promotionProductRedemptions)
            {
                this.weight = weight;
                // Positions are recorded before Sort runs, because the comparer is constructed as
                // the argument to Sort.
                redemptionDict = new Dictionary<PromotionProductRedemptionNew, int>(promotionProductRedemptions.Count);
                for (int i = 0; i < promotionProductRedemptions.Count; i++)
                {
                    redemptionDict[promotionProductRedemptions[i]] = i;
                }
            }

            public virtual int Compare(PromotionProductRedemptionNew lhs, PromotionProductRedemptionNew rhs)
            {
                decimal lhsWeight = getWeight(lhs.ProductUid);
                decimal rhsWeight = getWeight(rhs.ProductUid);
                int result = lhsWeight.CompareTo(rhsWeight);
                if (result == 0)
                {
                    result = redemptionDict[lhs] - redemptionDict[rhs];
                }
                return result;
            }

            private decimal getWeight(long productUid)
            {
                decimal val;
                if (!weight.TryGetValue(productUid, out val))
                {
                    // Products absent from the basket sort after all present ones.
                    return decimal.MaxValue;
                }
                return val;
            }
        }

        /// <summary>
        /// Carries the search state between passes of the selection loop: the current round limit,
        /// and the quantities set aside as consumption, which only grow.
        /// </summary>
        class PromotionSelector
        {
            private int limitTimes;

            public SortData<BasketItem, SelectBasketItem> ConsumeProducts
            {
                get; set;
            }

            public int LimitTimes
            {
                get
                {
                    return limitTimes;
                }

                set
                {
                    limitTimes = value;
                }
            }

            public PromotionSelector()
            {
                ConsumeProducts = new SortData<BasketItem, SelectBasketItem>();
            }
        }

        /// <summary>
        /// After the base ordering, each package's redemption entries are re-sorted in place so
        /// that lower-weighted basket products are tried first during selection.
        /// </summary>
        public override void sortPromotions(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            if (items.Count <= 0)
            {
                return;
            }
            base.sortPromotions(context, items);

            Dictionary<long, decimal> weight = getWeight(context.Basket.BasketItems);

            foreach (PromotionRuleConfiguration rule in items)
            {
                PromotionProductRedemptionGroup group = (PromotionProductRedemptionGroup)rule;
                foreach (PromotionOptionPackage pop in group.PromotionOptionPackages)
                {
                    // The cast requires the property to hold a List. filterPromotionsWithBasket
                    // assigns one to every package it keeps.
                    List<PromotionProductRedemptionNew> redemptionItems = (List<PromotionProductRedemptionNew>)pop.PromotionProductRedemptions;
                    redemptionItems.Sort(new PromotionProductRedemptionComparator(weight, redemptionItems));
                }
            }
        }

        /// <summary>
        /// Removes promotions the basket cannot serve and replaces the rest with clones whose
        /// packages list only products present in the basket. The loaded configurations keep their
        /// full entry lists.
        /// </summary>
        public override void filterPromotionsWithBasket(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            IList<long?> productUids = BasketItemUtil.getProductUids(context.Basket.BasketItems);
            // Walking backwards lets RemoveAt drop entries without shifting the indexes still to
            // be visited.
            for(int i=items.Count-1;i>=0;i--)
            {
                PromotionProductRedemptionGroup promotion = (PromotionProductRedemptionGroup)items[i];
                PromotionProductSelectionRule promotionProductSelectionRule = DataProviderManager.DataProvider.getPromotionProductSelectionRule(promotion.PromotionProductSelectionRuleUid, context.UserId);
                
                IList<BasketItem> availableBasketItems = PromotionProductSelectionFilter.filter(context.Basket.BasketItems, promotionProductSelectionRule);
                if(availableBasketItems.Count<=0)
                {
                    context.HandlerContext.addPromotionReason(new PromotionReason(promotion, PromotionReasonType.BasketItem));
                    items.RemoveAt(i);
                    continue;
                }

                List<PromotionOptionPackage> optionPackages = new List<PromotionOptionPackage>();
                foreach (PromotionOptionPackage promotionOptionPackage in promotion.PromotionOptionPackages)
                {
                    List<PromotionProductRedemptionNew> redemptions = new List<PromotionProductRedemptionNew>();
                    foreach(PromotionProductRedemptionNew redemption in promotionOptionPackage.PromotionProductRedemptions)
                    {
                        if(!productUids.Contains(redemption.ProductUid))
                        {
                            continue;
                        }
                        redemptions.Add(redemption);
                    }
                    if(redemptions.Count>0)
                    {
                        PromotionOptionPackage availableOptionPackage = promotionOptionPackage.Clone();
                        availableOptionPackage.PromotionProductRedemptions = redemptions;
                        optionPackages.Add(availableOptionPackage);
                    }
                    else
                    {
                        // One package with no product in the basket makes the whole group
                        // impossible. Clearing the list sends it to the removal branch.
                        optionPackages.Clear();
                        break;
                    }
                }
                if (optionPackages.Count > 0)
                { 
                    PromotionProductRedemptionGroup availablePromotion = promotion.Clone<PromotionProductRedemptionGroup>();
                    availablePromotion.PromotionOptionPackages = optionPackages;
                    items[i] = availablePromotion;
                }
                else
                {
                    context.HandlerContext.addPromotionReason(new PromotionReason(promotion, PromotionReasonType.BasketItem));
                    items.RemoveAt(i);
                }
            }
        }

        public override IList<BasketItem> filterBasketItems(DiscountContext context, PromotionRuleConfiguration promotion, IList<BasketItem> basketItems, ExpectedMatchingRuleItem expectedItem)
        {
            PromotionProductRedemptionGroup promotionGroup = (PromotionProductRedemptionGroup)promotion;
            // This group is not cloned, since it only tells the rule filter which discount models
            // would combine.
            DiscountCompositeGroup discountCompositeGroup = initDiscountCompositeGroup(context, promotionGroup, false);

            //去掉不支持打折的商品
            basketItems = context.HandlerContext.RuleFilter.basketItemsEnjoyDiscountModel(basketItems, discountCompositeGroup);
            //过滤已经没有金额的商品
            basketItems = basketItems.Where(i => i.getTotalMoney(DiscountMode.Enjoy_Promotion) != 0).ToList();

            if (basketItems.Count <= 0)
            {
                return basketItems;
            }

            // Where(...).ToList() above produced a new list, so the removals below do not change
            // the caller's list.
            List<long> keptProductUids = new List<long>();

            //获取符合门槛商品
            PromotionProductSelectionRule selectionRule = DataProviderManager.DataProvider.getPromotionProductSelectionRule(promotionGroup.PromotionProductSelectionRuleUid, context.UserId);
            // An item is kept if it passes the threshold selection or its product appears in any
            // option package.
            List<long> thresholdProductUids = PromotionProductSelectionFilter.filter(basketItems, selectionRule)
                .Select(i => i.ProductUid).ToList();
            keptProductUids.AddRange(thresholdProductUids);

            //计算兑换子项商品
            foreach (PromotionOptionPackage pos in promotionGroup.PromotionOptionPackages)
            {
                foreach (PromotionProductRedemptionNew redemptionNew in pos.PromotionProductRedemptions)
                {
                    keptProductUids.Add(redemptionNew.ProductUid);
                }
            }

            //把不相关的商品给筛选掉
            for (int i = basketItems.Count - 1; i >= 0; i--)
            {
                BasketItem bi = basketItems[i];
                if (!keptProductUids.Contains(bi.ProductUid))
                {
                    basketItems.RemoveAt(i);
                }
            }

            return basketItems;
        }

        public override bool isInScope(DiscountContext context, PromotionRuleConfiguration promotion, BasketItem basketItem)
        {
            // An item is in scope if it alone passes the threshold selection, or if its product is
            // listed in any option package.
            PromotionProductRedemptionGroup item = (PromotionProductRedemptionGroup)promotion;

            IList<BasketItem> newBasketItems = new List<BasketItem>() { basketItem };
            PromotionProductSelectionRule promotionProductSelectionRule = DataProviderManager.DataProvider.getPromotionProductSelectionRule(item.PromotionProductSelectionRuleUid, context.UserId);
            IList<BasketItem> availableBasketItems = PromotionProductSelectionFilter.filter(newBasketItems, promotionProductSelectionRule);

            if (availableBasketItems.Count > 0)
            {
                return true;
            }

            foreach (PromotionOptionPackage promotionOptionPackage in item.PromotionOptionPackages)
            {
                foreach (PromotionProductRedemptionNew pr in promotionOptionPackage.PromotionProductRedemptions)
                {
                    if (pr.ProductUid == basketItem.ProductUid)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
