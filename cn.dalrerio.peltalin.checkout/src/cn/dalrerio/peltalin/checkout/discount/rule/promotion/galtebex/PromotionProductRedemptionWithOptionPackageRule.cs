/*
 * Applies a promotion in which qualifying spend on basket items lets the customer buy products
 * from each option package at a fixed redemption price. Candidate promotions and items are
 * narrowed by filterPromotionsWithBasket, filterBasketItems and isInScope, and sortPromotions
 * orders each package's products by basket price, highest first. tryDoPromotion builds redemption
 * sets, each taking OptionQuantity units from every package. It keeps reserving part of the
 * selection as spend until the items left unredeemed reach RequireTotalAmount. When DoPromotion is
 * set, it splits the chosen quantities off the basket and attaches discount composites for
 * redeemed and consumed units. Helpers pass three running lists of SelectBasketItem between them:
 * accepted sets, the set being built and the spend reservations. getAvailableQuantity subtracts
 * all three, and the UseCount and consumption composites of redemption groups already applied are
 * respected.
 */
using cn.dalrerio.peltalin.checkout;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion.galtebex
{
    /**
     * 盯紧 + 产品促销换购的自定义规则。
     * 
     * @since 2016年12月22日 下午6:12:42
     */
    public class PromotionProductRedemptionWithOptionPackageRule : PromotionDSLRule
    {
        /// <summary>
        /// Registers the new instance with DiscountRegistrator under a fixed key each time the
        /// constructor runs.
        /// </summary>
        public PromotionProductRedemptionWithOptionPackageRule()
            : base()
        {

            DiscountRegistrator.Instance.addRule(4174835, this);
        }

        /// <summary>
        /// Also the main model type of every group from initDiscountCompositeGroup, and the type
        /// the helpers below use to pick out composites of redemption groups.
        /// </summary>
        public override DiscountModelType getDiscountModelType()
        {
            return DiscountModelType.PROMOTION_PRODUCT_REDEMPTION;
        }

        /// <summary>
        /// Fetches redemption groups for the user, date and coupon and casts each one to
        /// PromotionRuleConfiguration. LINQ Cast throws InvalidCastException if an element is not
        /// of that type.
        /// </summary>
        public override List<PromotionRuleConfiguration> loadPromotions(int? userId, DateTime? date,
                long? promotionCouponUid)
        {
            IList<PromotionProductRedemptionGroup> rules = DataProviderManager.DataProvider.getPromotionProductRedemptionGroups(userId,
                    date, promotionCouponUid);
            List<PromotionRuleConfiguration> pRules = rules.Cast<PromotionRuleConfiguration>().ToList();
            return pRules;
        }

        /// <summary>
        /// Builds the composite group for one application: the main redemption model plus the
        /// models listed as combinable with it. Customer discount is added only when the rule
        /// enjoys it. The five other promotion types are added only when the per-user switch is on.
        /// The redemption type itself is always added.
        /// </summary>
        public override DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context, PromotionRuleConfiguration promotion, bool clonePromotion = false)
        {
            // tryDoPromotion asks for a clone, so each applied group has its own configuration.
            // filterBasketItems passes false, because its group is only used for filtering and is
            // then dropped.
            DiscountModel discountModel = new DiscountModel(getDiscountModelType(),
                clonePromotion ? promotion.Clone<PromotionProductRedemptionGroup>() : promotion);
            DiscountCompositeGroup discountCompositeGroup = new DiscountCompositeGroup(discountModel);
            if (promotion.PromotionRule.EnjoyCustomerDiscount)
            {
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.CUSTOMER_DISCOUNT));
            }
            if (DiscountSwitch.redemptionSuperPromotion(context.UserId))
            {
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_GIFT));
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_PRODUCT_HALF_PRICE));
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_PRODUCT_DISCOUNT));
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_GRADIENT_DISCOUNT));
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_CASH_BACK));
            }
            discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_PRODUCT_REDEMPTION));
            return discountCompositeGroup;
        }

        /// <summary>
        /// One stack per application, whatever the context, result or expected item; repeated use
        /// comes from the number of redemption sets instead.
        /// </summary>
        public override int getStackableTimes(DiscountContext context, DiscountResult result, PromotionRuleConfiguration item,
                ExpectedMatchingRuleItem expectedItem)
        {
            return 1;
        }

        /// <summary>
        /// Returns true when the basket supports at least one redemption set. It writes discounts
        /// only when DoPromotion is set, so the same call also serves as a feasibility check. Each
        /// failure path records a BasketItem reason on the result before returning false.
        /// </summary>
        public override bool tryDoPromotion(DiscountPretreatorContext pretreatorContext)
        {
            DiscountContext context = pretreatorContext.DiscountContext;
            DiscountResult result = pretreatorContext.DiscountResult;
            PromotionProductRedemptionGroup promotionProductRedemptionGroup = (PromotionProductRedemptionGroup)pretreatorContext.PromotionRule;
            IList<BasketItem> availableBasketItems = pretreatorContext.BasketItems;
            ExpectedMatchingRuleItem expectedItem = pretreatorContext.ExpectedRuleItem;
            PromotionProductSelectionRule promotionProductSelectionRule = DataProviderManager.DataProvider.getPromotionProductSelectionRule(
                promotionProductRedemptionGroup.PromotionProductSelectionRuleUid, context.UserId);

            // Spend (consumption) candidates are the available items that pass the promotion's
            // selection rule. Redemption products are taken from all available items, not just
            // these.
            IList<BasketItem> consumeBasketItems = PromotionProductSelectionFilter.filter(availableBasketItems, promotionProductSelectionRule);
            if (consumeBasketItems == null || consumeBasketItems.Count <= 0)
            {
                context.HandlerContext.addPromotionReason(result, new PromotionReason(promotionProductRedemptionGroup, PromotionReasonType.BasketItem));
                return false;
            }

            // Null or empty means that either no set could be formed or the spend threshold could
            // not be met after reserving items.
            IList<IList<SelectBasketItem>> redemptionProductMutil = getRedemptionProducts(context, result,
                promotionProductRedemptionGroup, availableBasketItems, consumeBasketItems);
            if (redemptionProductMutil == null || redemptionProductMutil.Count <= 0)
            {
                context.HandlerContext.addPromotionReason(result, new PromotionReason(promotionProductRedemptionGroup, PromotionReasonType.BasketItem));
                return false;
            }


            if (pretreatorContext.DoPromotion)
            {
                DiscountCompositeGroup discountCompositeGroup = initDiscountCompositeGroup(context, promotionProductRedemptionGroup, true);
                // Each set is one application. Later runs read this group's UseCount in
                // getConsumeBasketItemTimes and handlePromotionUseQty to keep enough spend for it.
                discountCompositeGroup.addUseCount(redemptionProductMutil.Count);
                if (expectedItem != null)
                {
                    // The expected item is matched once, regardless of how many sets were formed.
                    discountCompositeGroup.addExpectedRuleItem(new ExpectedMatchedRuleItem(expectedItem, 1));
                }

                // Spend units are whatever the consumption items have left after all redeemed
                // quantities are taken out. Reserved spend quantities are therefore included here
                // automatically.
                IList<SelectBasketItem> consumeProducts = getConsumeProducts(consumeBasketItems, redemptionProductMutil);

                // Each set gets its own pass, so the redemption price is spread within one set at
                // a time.
                foreach (IList<SelectBasketItem> redemptionProducts in redemptionProductMutil)
                {
                    addBasketItemRedemptionDiscounts(pretreatorContext, redemptionProducts, discountCompositeGroup);
                }

                addBasketItemNormalDiscounts(pretreatorContext, consumeProducts, discountCompositeGroup);
            }

            // Also reached when DoPromotion is false, after the same checks as a real application.
            return true;
        }

        private IList<SelectBasketItem> getRedemptionProducts(IList<IList<SelectBasketItem>> redemptionProductMutil)
        {
            SortData<BasketItem, SelectBasketItem> sortData = new SortData<BasketItem, SelectBasketItem>();
            foreach (IList<SelectBasketItem> selectBasketItems in redemptionProductMutil)
            {
                foreach (SelectBasketItem selectBasketItem in selectBasketItems)
                {
                    SelectBasketItem cskItem = sortData.getData(selectBasketItem.BasketItem);
                    if (cskItem == null)
                    {
                        cskItem = new SelectBasketItem(selectBasketItem.BasketItem, decimal.Zero);
                        sortData.addData(selectBasketItem.BasketItem, cskItem);
                    }
                    cskItem.addUseQuantity(selectBasketItem.UseQuantity);
                }
            }

            return sortData.getDatas();
        }

        /// <summary>
        /// Collects, for each consumption item, its quantity not used by any redemption set.
        /// Example: quantity 3 with 1 unit redeemed gives a selection of 2. Items with nothing
        /// left, or with a null result, are left out.
        /// </summary>
        private IList<SelectBasketItem> getConsumeProducts(IList<BasketItem> consumeBasketItems,
                IList<IList<SelectBasketItem>> redemptionProductMutil)
        {
            IList<SelectBasketItem> consumeProducts = new List<SelectBasketItem>();
            foreach (BasketItem basketItem in consumeBasketItems)
            {
                decimal? quantity = basketItem.Quantity - this.getUseQuantity(basketItem, redemptionProductMutil);
                if (!(quantity.GetValueOrDefault().CompareTo((decimal)0)>0))
                    continue;
                SelectBasketItem selectBasketItem = new SelectBasketItem(basketItem, quantity);
                consumeProducts.Add(selectBasketItem);
            }

            return consumeProducts;
        }

        /// <summary>
        /// Alternates two steps until the spend rule holds. It forms redemption sets while avoiding
        /// reserved spend, then reserves more spend from those sets if the unredeemed consumption
        /// items are still short of RequireTotalAmount. consumeProducts grows across passes, and
        /// the sets are rebuilt from scratch each time.
        /// </summary>
        private IList<IList<SelectBasketItem>> getRedemptionProducts(DiscountContext context, DiscountResult result,
                PromotionProductRedemptionGroup promotionProductRedemptionGroup, IList<BasketItem> availableBasketItems,
                IList<BasketItem> consumeBasketItems)
        {
            IList<SelectBasketItem> consumeProducts = new List<SelectBasketItem>();

            while (true)
            {
                // Quantities already in consumeProducts are excluded, so each pass redeems less
                // from the items reserved for spend.
                IList<IList<SelectBasketItem>> redemptionProductMutil = getRedemptionProductMutil(context, result, promotionProductRedemptionGroup,
                    availableBasketItems, consumeProducts, consumeBasketItems);
                if (redemptionProductMutil == null || !(redemptionProductMutil.Count > 0))
                {
                    return null;
                }

                decimal? consumeAmount = getConsumeAmount(consumeBasketItems, redemptionProductMutil, promotionProductRedemptionGroup);
                decimal? remainRequireTotalAmount = promotionProductRedemptionGroup.RequireTotalAmount - consumeAmount;
                // Met when the required amount minus spend is zero or below. A null
                // RequireTotalAmount makes the difference null, which also counts as met.
                if (!(remainRequireTotalAmount.GetValueOrDefault().CompareTo((decimal)0)>0))
                {
                    return redemptionProductMutil;
                }

                // If even moving every eligible selected quantity into spend cannot close the gap,
                // the promotion fails for this basket.
                if (!parseToConsumeProduct(redemptionProductMutil, consumeProducts, consumeBasketItems, remainRequireTotalAmount))
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Moves redeemed quantities that belong to consumption items into the spend reservations
        /// until the shortfall is covered. It returns true on success and false when the eligible
        /// quantities run out first. The SelectBasketItem objects from the set are reused and may
        /// be shortened in place; this is harmless because the caller rebuilds the sets on its next
        /// pass.
        /// </summary>
        private bool parseToConsumeProduct(IList<IList<SelectBasketItem>> redemptionProductMutil, IList<SelectBasketItem> consumeProducts,
                                           IList<BasketItem> consumeBasketItems, decimal? remainRequireTotalAmount)
        {
            int minUseCount = 1;
            // Walks sets and items from last to first, so the most recently added selections are
            // given up to spend first.
            for (int i = redemptionProductMutil.Count - 1; i >= 0; i--)
            {
                IList<SelectBasketItem> selectBasketItems = redemptionProductMutil[i];
                for (int j = selectBasketItems.Count - 1; j >= 0; j--)
                {
                    SelectBasketItem selectBasketItem = selectBasketItems[j];
                    // Only units that also pass the selection rule can count as spend.
                    if (!consumeBasketItems.Contains(selectBasketItem.BasketItem))
                    {
                        continue;
                    }

                    decimal? unitPrice = selectBasketItem.BasketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
                    int decimalDigit = NumberUtil.getDecimalDigit(selectBasketItem.UseQuantity);
                    // upperLimit is the smallest quantity that covers the remaining amount,
                    // rounded up to the quantity's decimal places. E.g. 25 remaining at unit price
                    // 10 with whole quantities gives 3. A zero unit price falls back to
                    // minUseCount, which is 1.
                    decimal? upperLimit = unitPrice.Value.CompareTo((decimal)0) != 0 ?
                            NumberUtil.ceiling(remainRequireTotalAmount / unitPrice, decimalDigit) : minUseCount;
                    // Enough units here: only upperLimit of them go to spend and the search ends.
                    // Example: remaining 25, price 10, 4 units selected, so 3 are reserved.
                    if (selectBasketItem.UseQuantity.GetValueOrDefault().CompareTo(upperLimit) >= 0)
                    {
                        selectBasketItem.UseQuantity = upperLimit;
                        addSelectBasketItem(selectBasketItem, consumeProducts);
                        return true;
                    }
                    else
                    {
                        // Not enough units: all of them go to spend, and the rounded money they
                        // are worth is taken off the shortfall before the next item is checked.
                        addSelectBasketItem(selectBasketItem, consumeProducts);
                        remainRequireTotalAmount = remainRequireTotalAmount - NumberUtil.getMoneyAfterRound(unitPrice * selectBasketItem.UseQuantity);
                        if (!(remainRequireTotalAmount.GetValueOrDefault().CompareTo((decimal)0) > 0) )
                        {
                            return true;
                        }
                    }
                }
            }

            // Every eligible selection was reserved and the shortfall is still positive.
            return false;
        }

        /// <summary>
        /// Builds as many redemption sets as the rule and the basket allow. A null LimitTimes
        /// starts the loop at one pass, but the bound is recomputed after each set. That bound is
        /// uncapped when LimitTimes is null, so sets are then limited only by leftover spend units.
        /// </summary>
        private IList<IList<SelectBasketItem>> getRedemptionProductMutil(DiscountContext context, DiscountResult result,
                                                                         PromotionProductRedemptionGroup promotionProductRedemptionGroup,
                                                                         IList<BasketItem> availableBasketItems,
                                                                         IList<SelectBasketItem> consumeProducts,
                                                                         IList<BasketItem> consumeBasketItems)
        {
            IList<IList<SelectBasketItem>> redemptionProductMutil = new List<IList<SelectBasketItem>>();
            int limitTimes = promotionProductRedemptionGroup.LimitTimes == null ? 1 : (int)promotionProductRedemptionGroup.LimitTimes;
            for (int i = 0; i < limitTimes; i++)
            {
                // Reads the sets accepted so far, so each new set draws only on quantities no
                // earlier set has taken.
                IList<SelectBasketItem> redemptionProducts = getRedemptionProducts(context, result, promotionProductRedemptionGroup, availableBasketItems,
                    consumeProducts, redemptionProductMutil);
                if (redemptionProducts == null || !(redemptionProducts.Count > 0))
                {
                    break;
                }

                // The new bound counts leftover spend units once the candidate set is included. A
                // set at index i is kept only while that count exceeds i. Example: 2 leftover
                // units keep sets 0 and 1 and stop at index 2.
                limitTimes = getConsumeBasketItemTimes(promotionProductRedemptionGroup, redemptionProductMutil, redemptionProducts, consumeBasketItems);
                if (!(i < limitTimes))
                {
                    break;
                }

                redemptionProductMutil.Add(redemptionProducts);
            }

            return redemptionProductMutil;
        }

        /// <summary>
        /// Counts how many whole units of the consumption items are left to pay for redemption. It
        /// subtracts what accepted and candidate sets redeem and what earlier redemption groups on
        /// those items still need. The result is capped at LimitTimes when that is set.
        /// </summary>
        private int getConsumeBasketItemTimes(PromotionProductRedemptionGroup promotionProductRedemptionGroup,
                                              IList<IList<SelectBasketItem>> redemptionProductMutil,
                                              IList<SelectBasketItem> curRedemptionProducts, IList<BasketItem> consumeBasketItems)
        {
            // Redeemed quantity per basket item, summed over accepted sets and the candidate set.
            var redemptionProductUseQty = new Dictionary<BasketItem, decimal?>();
            foreach (IList<SelectBasketItem> selectBasketItems in redemptionProductMutil)
            {
                foreach (SelectBasketItem selectBasketItem in selectBasketItems)
                {
                    if (!redemptionProductUseQty.TryGetValue(selectBasketItem.BasketItem, out decimal? useQty))
                    {
                        useQty = decimal.Zero;
                    }
                    redemptionProductUseQty[selectBasketItem.BasketItem] = useQty + selectBasketItem.UseQuantity;
                }
            }

            foreach (SelectBasketItem selectBasketItem in curRedemptionProducts)
            {
                if (!redemptionProductUseQty.TryGetValue(selectBasketItem.BasketItem, out decimal? useQty))
                {
                    useQty = decimal.Zero;
                }
                redemptionProductUseQty[selectBasketItem.BasketItem] = useQty + selectBasketItem.UseQuantity;
            }

            // Tracks how much of each earlier redemption group's UseCount has already been covered
            // by items visited so far in this loop.
            var basketItemUseQty = new Dictionary<DiscountCompositeGroup, decimal?>();
            decimal? remainQty = decimal.Zero;
            foreach (BasketItem basketItem in consumeBasketItems)
            {
                if (!redemptionProductUseQty.TryGetValue(basketItem, out decimal? redemptionQty))
                {
                    redemptionQty = decimal.Zero;
                }
                decimal? useQty = basketItem.Quantity - redemptionQty;
                // Items wholly taken by redemption contribute nothing.
                if (useQty == decimal.Zero)
                {
                    continue;
                }

                // Earlier redemption groups on this item claim leftover units, up to their
                // UseCount, before anything counts toward new sets.
                foreach (DiscountComposite discountComposite in basketItem.DiscountComposites)
                {
                    DiscountCompositeGroup discountCompositeGroup = discountComposite.DiscountCompositeGroup;
                    if (discountCompositeGroup.DiscountModel.DiscountModelType != DiscountModelType.PROMOTION_PRODUCT_REDEMPTION)
                        continue;
                    if (!basketItemUseQty.TryGetValue(discountCompositeGroup, out decimal? consumeQty))
                    {
                        consumeQty = decimal.Zero;
                    }

                    // Already fully covered by earlier items.
                    if (consumeQty == discountCompositeGroup.UseCount)
                    {
                        continue;
                    }

                    // The claim is limited by what the group still needs, the item's quantity and
                    // the units left. Example: item quantity 4, 1 unit redeemed and a group
                    // needing 2 leaves 1 unit.
                    decimal? remain = discountCompositeGroup.UseCount - consumeQty;
                    if (remain > basketItem.Quantity)
                    {
                        remain = basketItem.Quantity;
                    }

                    if (remain > useQty)
                    {
                        remain = useQty;
                    }

                    basketItemUseQty[discountCompositeGroup] = consumeQty + remain;
                    useQty = useQty - remain;
                    if (useQty == decimal.Zero)
                    {
                        break;
                    }

                }

                // Whatever no earlier group claimed counts toward new sets.
                remainQty = remainQty + useQty;
            }

            // Truncates toward zero, so 2.5 leftover units allow 2 sets. Throws if the sum is
            // null.
            int promotionLimitTimes = decimal.ToInt32(remainQty.Value);
            if ((promotionProductRedemptionGroup.LimitTimes != null)
                    && (promotionLimitTimes > promotionProductRedemptionGroup.LimitTimes))
            {
                promotionLimitTimes = (int)promotionProductRedemptionGroup.LimitTimes;
            }

            return promotionLimitTimes;
        }

        /// <summary>
        /// Forms one redemption set by filling every option package in turn. The set is null as
        /// soon as any package cannot reach its OptionQuantity. Packages share the list being
        /// built, so a later package sees what an earlier one took.
        /// </summary>
        private IList<SelectBasketItem> getRedemptionProducts(DiscountContext context, DiscountResult result,
                                                              PromotionProductRedemptionGroup promotionProductRedemptionGroup, IList<BasketItem> availableBasketItems,
                                                              IList<SelectBasketItem> consumeProducts, IList<IList<SelectBasketItem>> redemptionProductMutil)
        {
            IList<SelectBasketItem> redemptionProducts = new List<SelectBasketItem>();
            foreach (PromotionOptionPackage promotionOptionPackage in promotionProductRedemptionGroup.PromotionOptionPackages)
            {
                if (!addOptionPackageProducts(context, availableBasketItems, promotionOptionPackage, redemptionProductMutil,
                        redemptionProducts, consumeProducts))
                {
                    return null;
                }
            }
            
            return redemptionProducts;
        }

        /// <summary>
        /// For each selection, asks BasketItemUtil.splitBasketItem for a basket item covering the
        /// selected quantity, hands it to moveToTrg on the pretreator context and collects it.
        /// Discounts are then attached to these items, not to the originals.
        /// </summary>
        private IList<BasketItem> splitAvailableBasketItems(DiscountPretreatorContext pretreatorContext,
                IList<SelectBasketItem> selectBasketItems)
        {
            IList<BasketItem> availableBasketItems = new List<BasketItem>();
            foreach (SelectBasketItem selectBasketItem in selectBasketItems)
            {
                BasketItem basketItem = BasketItemUtil.splitBasketItem(pretreatorContext.DiscountResult, selectBasketItem.BasketItem, selectBasketItem.UseQuantity);
                pretreatorContext.moveToTrg(basketItem);
                availableBasketItems.Add(basketItem);
            }
            return availableBasketItems;
        }

        /// <summary>
        /// Marks spend units as used by this group with a NONE composite that changes nothing.
        /// Discount is 100, and discount money and discount price are zero. handlePromotionUseQty
        /// later reads these NONE composites as the group's spend.
        /// </summary>
        private void addBasketItemNormalDiscounts(DiscountPretreatorContext pretreatorContext, IList<SelectBasketItem> consumeProducts,
                DiscountCompositeGroup discountCompositeGroup)
        {
            IList<BasketItem> availableBasketItems = splitAvailableBasketItems(pretreatorContext, consumeProducts);
            for (int i = availableBasketItems.Count - 1; i >= 0; i--)
            {
                BasketItem basketItem = availableBasketItems[i];
                DiscountComposite discountComposite = new DiscountComposite(discountCompositeGroup, basketItem);
                discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                discountComposite.CalculateType = CalculateType.MoneyAfter;
                discountComposite.DiscountType = DiscountType.NONE;
                discountComposite.Quantity = basketItem.Quantity;
                discountComposite.DiscountPrice = decimal.Zero;
                discountComposite.Discount = new decimal(100);
                discountComposite.DiscountMoney = decimal.Zero;
                discountComposite.CredentialPrice = basketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
                discountComposite.CredentialMoney = basketItem.getTotalMoney(DiscountMode.Enjoy_Promotion);
                basketItem.addDiscountComposite(discountComposite);
            }
        }

        /// <summary>
        /// Splits off one set's redeemed units, clears earlier redemption composites from them and
        /// spreads the difference between their total money and RedemptionPrice across them in
        /// proportion to money. Example: items worth 60 and 40 with price 30 give 70 off; the 40
        /// item gets 28, the 60 item 42, and each shows rate 30.
        /// </summary>
        private void addBasketItemRedemptionDiscounts(DiscountPretreatorContext pretreatorContext, IList<SelectBasketItem> redemptionProducts,
                DiscountCompositeGroup discountCompositeGroup)
        {
            IList<BasketItem> availableBasketItems = splitAvailableBasketItems(pretreatorContext, redemptionProducts);
            // Split units may still carry composites from earlier redemption groups; those are
            // unbound before this group's redemption discount is added.
            removePromotionNormalDiscount(availableBasketItems);
            PromotionProductRedemptionGroup promotionProductRedemptionGroup = (PromotionProductRedemptionGroup)pretreatorContext.PromotionRule;
            decimal? totalMoney = BasketItemUtil.totalMoney(DiscountMode.Enjoy_Promotion, availableBasketItems);
            // A null RedemptionPrice counts as zero, so the whole total becomes the discount.
            decimal? remainTotalMoney = totalMoney - promotionProductRedemptionGroup.RedemptionPrice.GetValueOrDefault();
            decimal? remainMoney = remainTotalMoney;
            for (int i = availableBasketItems.Count - 1; i >= 0; i--)
            {
                BasketItem basketItem = availableBasketItems[i];
                decimal? money = basketItem.getTotalMoney(DiscountMode.Enjoy_Promotion);
                decimal? price = basketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);

                decimal? discountMoney = null;
                // The loop runs backwards, so index 0 is handled last. It takes whatever is left,
                // which keeps the shares summing exactly to the discount after rounding.
                if (i == 0)
                {
                    discountMoney = remainMoney;
                }
                else
                {
                    // A zero total gives every item except index 0 a zero share.
                    discountMoney = totalMoney.GetValueOrDefault().CompareTo((decimal)0) != 0 ?
                            NumberUtil.getMoneyAfterRound(remainTotalMoney * (money / totalMoney)) : 0;
                    remainMoney = remainMoney - discountMoney;
                }
                
                DiscountComposite discountComposite = new DiscountComposite(discountCompositeGroup, basketItem);
                discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                discountComposite.CalculateType = CalculateType.MoneyAfter;
                discountComposite.DiscountType = DiscountType.PROMOTION_PRODUCT_REDEMPTION;
                discountComposite.Quantity = basketItem.Quantity;
                // Rate is the percentage still paid. Zero money gives 100.
                discountComposite.Discount = money.GetValueOrDefault().CompareTo((decimal)0) != 0 ?
                                NumberUtil.getRateAfterRound(new decimal(100) - discountMoney / money * new decimal(100)) : new decimal(100);
                discountComposite.DiscountMoney = discountMoney;
                // Price reduction per unit, derived from the discounted money. Example: money 40,
                // share 28, quantity 2 gives (40 − 28) / 2 = 6, so price 20 is reduced by 14.
                discountComposite.DiscountPrice = price - NumberUtil.getPriceAfterRound((money - discountMoney) / basketItem.Quantity);
                discountComposite.CredentialPrice = price;
                discountComposite.CredentialMoney = money;
                basketItem.addDiscountComposite(discountComposite);
            }
        }

        /// <summary>
        /// Unbinds every composite belonging to a redemption-type group from the given items.
        /// Composites of other model types stay in place. Walking from the end keeps indexes valid
        /// should unbind shrink DiscountComposites.
        /// </summary>
        private void removePromotionNormalDiscount(IList<BasketItem> basketItems)
        {
            foreach (BasketItem basketItem in basketItems)
            {
                for (int j = basketItem.DiscountComposites.Count - 1; j >= 0; j--)
                {
                    DiscountComposite dcComposite = basketItem.DiscountComposites[j];
                    DiscountCompositeGroup dcGroup = dcComposite.DiscountCompositeGroup;
                    if (dcGroup.DiscountModel.DiscountModelType != DiscountModelType.PROMOTION_PRODUCT_REDEMPTION)
                        continue;
                    dcComposite.unbind();
                }
            }
        }

        /// <summary>
        /// Spend so far: for each consumption item, its rounded price times its quantity not
        /// redeemed in any set. Example: quantity 4 at 30 with 2 redeemed gives 60.
        /// </summary>
        private decimal? getConsumeAmount(IList<BasketItem> availableBasketItems, IList<IList<SelectBasketItem>> redemptionProducts,
                PromotionProductRedemptionGroup promotionProductRedemptionGroup)
        {
            decimal? consumeAmount = decimal.Zero;
            foreach (BasketItem basketItem in availableBasketItems)
            {
                decimal? useQty = this.getUseQuantity(basketItem, redemptionProducts);
                decimal? price = basketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
                var money = NumberUtil.getMoneyAfterRound(price * (basketItem.Quantity - useQty));
                consumeAmount = consumeAmount + money;
            }

            return consumeAmount;
        }

        /// <summary>
        /// Fills one option package for the current set. It gathers candidates for each listed
        /// product, trims each by earlier redemption groups' needs, then takes exactly
        /// OptionQuantity units. Returns false when the candidates fall short. Candidate order
        /// follows the package's product order, which sortPromotions arranges by price.
        /// </summary>
        private bool addOptionPackageProducts(DiscountContext context, IList<BasketItem> availableBasketItems,
                PromotionOptionPackage promotionOptionPackage, IList<IList<SelectBasketItem>> redemptionProductMutil,
                IList<SelectBasketItem> redemptionProducts, IList<SelectBasketItem> consumeProducts)
        {
            IList<SelectBasketItem> matchSheme = new List<SelectBasketItem>();
            foreach (PromotionProductRedemptionNew promotionProductRedemption in promotionOptionPackage.PromotionProductRedemptions)
            {
                // Candidates come from every available item of that product, not just the
                // consumption items.
                IList<BasketItem> curBasketItems = BasketItemUtil.getItemsByProductUid(availableBasketItems,
                        promotionProductRedemption.ProductUid);
                if (!(curBasketItems.Count > 0))
                    continue;
                for (int i = curBasketItems.Count - 1; i >= 0; i--)
                {
                    BasketItem basketItem = curBasketItems[i];
                    // Units not yet taken by accepted sets, the set being built or spend
                    // reservations.
                    decimal? availableQuantity = getAvailableQuantity(basketItem, redemptionProductMutil, redemptionProducts, consumeProducts);
                    if (availableQuantity.GetValueOrDefault() == decimal.Zero)
                    {
                        continue;
                    }

                    SelectBasketItem selectBasketItem = new SelectBasketItem(basketItem, availableQuantity);
                    // Gives back units needed by earlier redemption groups on this item; a
                    // candidate trimmed to zero is skipped.
                    handlePromotionUseQty(selectBasketItem, redemptionProductMutil, redemptionProducts, consumeProducts);
                    if (selectBasketItem.UseQuantity == 0)
                    {
                        continue;
                    }

                    matchSheme.Add(selectBasketItem);
                }
            }

            // The split may shorten the last chosen candidate in place before the chosen ones are
            // merged into the set.
            IList<SelectBasketItem> addSchemes = addOptionPackageSplitProducts(promotionOptionPackage.OptionQuantity, matchSheme);
            if (addSchemes != null)
            {
                addRedemptionProducts(addSchemes, redemptionProducts);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reduces a candidate selection so that earlier redemption groups on the selected items
        /// keep enough spend. The test covers both money (RequireTotalAmount) and units (UseCount).
        /// The largest reduction any group demands is applied. Items with no redemption composites
        /// leave the selection unchanged.
        /// </summary>
        private void handlePromotionUseQty(SelectBasketItem selectBasketItem, IList<IList<SelectBasketItem>> redemptionProductMutil,
                IList<SelectBasketItem> redemptionProducts, IList<SelectBasketItem> consumeProducts)
        {
            int limitTimes = -1;
            var groupDict = new Dictionary<DiscountCompositeGroup, Dictionary<BasketItem, decimal?>>();
            // Selected quantities are collected per earlier group and per item, from accepted
            // sets, the set being built and finally the candidate itself.
            foreach (IList<SelectBasketItem> selectBasketItems in redemptionProductMutil)
            {
                foreach (SelectBasketItem cskItem in selectBasketItems)
                {
                    groupPromotionSelected(groupDict, cskItem);
                }
            }

            foreach (SelectBasketItem product in redemptionProducts)
            {
                groupPromotionSelected(groupDict, product);
            }

            groupPromotionSelected(groupDict, selectBasketItem);
            if (!(groupDict.Count > 0))
            {
                return;
            }

            decimal? unitPrice = selectBasketItem.BasketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
            int decimalDigit = NumberUtil.getDecimalDigit(selectBasketItem.UseQuantity);
            decimal? resultQty = decimal.Zero;
            foreach (KeyValuePair<DiscountCompositeGroup, Dictionary<BasketItem, decimal?>> entry in groupDict)
            {
                decimal? remainQty = decimal.Zero;
                decimal? useAmount = decimal.Zero;
                // A group's NONE composites are its spend units; their quantities minus what is
                // now selected give the spend it would keep.
                foreach (DiscountComposite discountComposite in entry.Key.DiscountComposites)
                {
                    if (discountComposite.DiscountType != DiscountType.NONE)
                        continue;
                    BasketItem bi = discountComposite.BasketItem;
                    if (!entry.Value.TryGetValue(bi, out decimal? useQty))
                    {
                        useQty = decimal.Zero;
                    }
                    var qty = bi.Quantity - useQty;
                    useAmount = useAmount + NumberUtil.getMoneyAfterRound(bi.getTotalPrice(DiscountMode.Enjoy_Promotion) * qty);
                    remainQty = remainQty + qty;
                }

                var group = (PromotionProductRedemptionGroup)entry.Key.DiscountModel.PromotionRuleConfiguration;
                // Negative means the group would keep less spend than it requires.
                decimal? anotherConsumeAmount = useAmount - group.RequireTotalAmount;
                if ((anotherConsumeAmount < decimal.Zero))
                {
                    // limitTimes is −1 here, so the negative shortfall becomes positive. It is
                    // then turned into units of the candidate's price, rounded up. Example: group
                    // needs 100 and keeps 60 with candidate price 30; ceil(40 / 30) = 2 units are
                    // given back.
                    var mm = ((decimal)limitTimes) * anotherConsumeAmount;
                    decimal? qMin = NumberUtil.ceiling(mm / unitPrice, decimalDigit);
                    if (qMin > resultQty)
                    {
                        resultQty = qMin;
                    }
                }

                // If fewer spend units remain than the group's UseCount, the deficit is also a
                // number of units to give back.
                remainQty = remainQty - entry.Key.UseCount;
                if ((remainQty < decimal.Zero))
                {
                    if (-remainQty > resultQty)
                    {
                        resultQty = -remainQty;
                    }
                }
            }

            selectBasketItem.UseQuantity = selectBasketItem.UseQuantity - resultQty;
        }

        /// <summary>
        /// Adds the product's selected quantity under each redemption-type group with a composite
        /// on its item. The quantity is keyed by item, so repeated selections of one item
        /// accumulate.
        /// </summary>
        private void groupPromotionSelected(Dictionary<DiscountCompositeGroup, Dictionary<BasketItem, decimal?>> groupDict, SelectBasketItem product)
        {
            foreach (var discountComposite in product.BasketItem.DiscountComposites)
            {
                DiscountCompositeGroup dcGroup = discountComposite.DiscountCompositeGroup;
                if (dcGroup.DiscountModel.DiscountModelType != DiscountModelType.PROMOTION_PRODUCT_REDEMPTION)
                    continue;
                if (!groupDict.TryGetValue(dcGroup, out var dict))
                {
                    dict = new Dictionary<BasketItem, decimal?>();
                    groupDict[dcGroup] = dict;
                }

                if (!dict.TryGetValue(product.BasketItem, out decimal? useQty))
                {
                    useQty = decimal.Zero;
                }

                dict[product.BasketItem] = useQty + product.UseQuantity;
            }
        }

        /// <summary>
        /// Takes candidates in order until exactly optionQuantity units are chosen, shortening the
        /// last one in place. Example: need 3 from candidates of 2 and 2 gives 2 and 1. Candidates
        /// of 1 and 1 give null because they are short.
        /// </summary>
        private IList<SelectBasketItem> addOptionPackageSplitProducts(decimal? optionQuantity, IList<SelectBasketItem> splitBasketItems)
        {
            IList<SelectBasketItem> addSchemes = new List<SelectBasketItem>();
            for (int i = 0; i <= splitBasketItems.Count - 1; i++)
            {
                SelectBasketItem selectBasketItem = splitBasketItems[i];
                decimal? selectedQuantity = getTotalAvailableBasketItems(addSchemes);
                // Still short after this candidate: take all of it and continue.
                if ((selectBasketItem.UseQuantity + selectedQuantity) < optionQuantity)
                {
                    addSchemes.Add(selectBasketItem);
                    continue;
                }

                if ((selectBasketItem.UseQuantity + selectedQuantity) == optionQuantity)
                {
                    addSchemes.Add(selectBasketItem);
                    return addSchemes;
                }

                // This candidate overshoots, so only the missing units are kept.
                selectBasketItem.UseQuantity = optionQuantity - selectedQuantity;
                addSchemes.Add(selectBasketItem);
                return addSchemes;
            }

            return null;
        }

        /// <summary>
        /// Merges a package's chosen units into the set being built, one selection at a time.
        /// </summary>
        private void addRedemptionProducts(IList<SelectBasketItem> matchSheme, IList<SelectBasketItem> redemptionProducts)
        {
            foreach (SelectBasketItem selectBasketItem in matchSheme)
            {
                addSelectBasketItem(selectBasketItem, redemptionProducts);
            }
        }

        /// <summary>
        /// Adds to an existing entry for the same basket item, matched with ==, or stores the given
        /// object itself. A stored object keeps reflecting later changes to its UseQuantity.
        /// </summary>
        private void addSelectBasketItem(SelectBasketItem tgSelectBasketItem, IList<SelectBasketItem> selectBasketItems)
        {
            bool isExist = false;
            foreach (SelectBasketItem selectBasketItem in selectBasketItems)
            {
                if (selectBasketItem.BasketItem == tgSelectBasketItem.BasketItem)
                {
                    selectBasketItem.UseQuantity = selectBasketItem.UseQuantity + tgSelectBasketItem.UseQuantity;
                    isExist = true;
                    break;
                }
            }

            if (!isExist)
            {
                selectBasketItems.Add(tgSelectBasketItem);
            }
        }

        /// <summary>
        /// Basket quantity minus what accepted sets, the current set and spend reservations hold.
        /// Example: quantity 5, with 2 in earlier sets, 1 in this set and 1 reserved, leaves 1.
        /// </summary>
        private decimal? getAvailableQuantity(BasketItem basketItem, IList<IList<SelectBasketItem>> redemptionProductMutil,
                IList<SelectBasketItem> redemptionProducts, IList<SelectBasketItem> consumeProducts)
        {

            decimal? quantity = basketItem.Quantity;
            quantity = quantity - getUseQuantity(basketItem, redemptionProductMutil);
            quantity = quantity - getUseQuantity(basketItem, redemptionProducts);
            quantity = quantity - getUseQuantity(basketItem, consumeProducts);
            return quantity;

        }

        /// <summary>
        /// Sums the item's selected quantity over every set.
        /// </summary>
        private decimal? getUseQuantity(BasketItem basketItem, IList<IList<SelectBasketItem>> selectBasketItemGroup)
        {
            decimal? useQty = decimal.Zero;
            foreach (IList<SelectBasketItem> selectBasketItems in selectBasketItemGroup)
            {
                useQty = useQty + getUseQuantity(basketItem, selectBasketItems);
            }

            return useQty;
        }

        /// <summary>
        /// Sums UseQuantity of entries whose BasketItem is this item by ==. Zero if none match.
        /// </summary>
        private decimal? getUseQuantity(BasketItem basketItem, IList<SelectBasketItem> selectBasketItems)
        {
            decimal? useQty = decimal.Zero;
            foreach (SelectBasketItem selectBasketItem in selectBasketItems)
            {
                if (selectBasketItem.BasketItem == basketItem)
                {
                    useQty = useQty + selectBasketItem.UseQuantity;
                }
            }

            return useQty;
        }

        /// <summary>
        /// Total selected quantity; a null list counts as zero.
        /// </summary>
        private decimal? getTotalAvailableBasketItems(IList<SelectBasketItem> availableBasketItems)
        {
            decimal? totalQuantity = decimal.Zero;
            if (availableBasketItems == null)
            {
                return totalQuantity;
            }

            foreach (SelectBasketItem availableBasketItem in availableBasketItems)
            {
                totalQuantity = totalQuantity + availableBasketItem.UseQuantity;
            }

            return totalQuantity;
        }

        private IList<SelectBasketItem> copySheme(IList<SelectBasketItem> sheme)
        {
            IList<SelectBasketItem> schemes = new List<SelectBasketItem>();
            if (sheme == null)
            {
                return schemes;
            }

            foreach (SelectBasketItem selectBasketItem in sheme)
            {
                schemes.Add(selectBasketItem);
            }

            return schemes;
        }

        /// <summary>
        /// Maps each product to the original price of the first basket item seen with it; later
        /// items of the same product are ignored. Used as the sort weight for package products.
        /// </summary>
        private Dictionary<long, decimal> getWeight(IList<BasketItem> basketItems)
        {
            Dictionary<long, decimal> weight = new Dictionary<long, decimal>();
            foreach (BasketItem basketItem in basketItems)
            {
                if (weight.ContainsKey(basketItem.ProductUid))
                {
                    continue;
                }

                weight[basketItem.ProductUid] = (decimal) basketItem.getTotalOriginalPrice(DiscountMode.Enjoy_Promotion);
            }

            return weight;
        }

        /**
	     * 促销排序器，按照产品价格（正降序）进行产品排序。
	     * 
	     * @since 2016年12月22日 下午7:03:38
	     *
	     */
        private class PromotionProductRedemptionComparator : IComparer<PromotionProductRedemptionNew>
        {
            #region 局部变量集
            /// <summary>
            /// Product price per ProductUid, from getWeight.
            /// </summary>
            private Dictionary<long, decimal> weight;
            /// <summary>
            /// Original position of each redemption product, used to break ties.
            /// </summary>
            private Dictionary<PromotionProductRedemptionNew, int> promotionDict;
            #endregion 局部变量集

            #region 构造器
            /// <summary>
            /// Records each product's index before sorting, so ties keep the configured order even
            /// though List.Sort is not stable.
            /// </summary>
            public PromotionProductRedemptionComparator(Dictionary<long, decimal> weight, IList<PromotionProductRedemptionNew> promotionProductRedemptions)
            {
                this.weight = weight;
                promotionDict = new Dictionary<PromotionProductRedemptionNew, int>(promotionProductRedemptions.Count);
                for (var i = 0; i < promotionProductRedemptions.Count; i++)
                {
                    promotionDict[promotionProductRedemptions[i]] = i;
                }
            }
            #endregion 构造器

            #region 方法集
            /// <summary>
            /// Orders higher weight first, and equal weights by original position.
            /// </summary>
            public virtual int Compare(PromotionProductRedemptionNew lhs, PromotionProductRedemptionNew rhs)
            {
                decimal lhsWeight = getWeight(lhs.ProductUid);
                decimal rhsWeight = getWeight(rhs.ProductUid);

                int res = rhsWeight.CompareTo(lhsWeight);
                if (res == 0)
                {
                    res = promotionDict[lhs] - promotionDict[rhs];
                }

                return res;
            }

            /// <summary>
            /// Products with no basket item get decimal.MaxValue, so they sort ahead of every
            /// priced product.
            /// </summary>
            private decimal getWeight(long productUid)
            {
                if (!weight.TryGetValue(productUid, out decimal productWeight))
                {
                    return decimal.MaxValue;
                }

                return productWeight;
            }
            #endregion 方法集
        }

        /// <summary>
        /// After the base ordering of promotions, reorders the products inside every option package
        /// by basket price, highest first. Returns at once on an empty list.
        /// </summary>
        public override void sortPromotions(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            if (!(items.Count > 0))
            {
                return;
            }

            base.sortPromotions(context, items);
            Dictionary<long, decimal> weight = getWeight(context.Basket.BasketItems);
            foreach (PromotionRuleConfiguration promotionRuleConfiguration in items)
            {
                PromotionProductRedemptionGroup ruleGroup = (PromotionProductRedemptionGroup)promotionRuleConfiguration;
                foreach (PromotionOptionPackage promotionOptionPackage in ruleGroup.PromotionOptionPackages)
                {
                    List<PromotionProductRedemptionNew> sortTarget = (List<PromotionProductRedemptionNew>)promotionOptionPackage.PromotionProductRedemptions;
                    // Sorts the package's own list in place, so the order lasts on the
                    // configuration object. The list must actually be a List<T> for the cast to
                    // work.
                    sortTarget.Sort(new PromotionProductRedemptionComparator(weight, sortTarget));
                }
            }
        }

        /// <summary>
        /// Drops promotions with no usable basket items, recording a BasketItem reason for each.
        /// Walking backwards keeps indexes valid while removing.
        /// </summary>
        public override void filterPromotionsWithBasket(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                PromotionProductRedemptionGroup promotion = (PromotionProductRedemptionGroup)items[i];
                IList<BasketItem> filteredBasketItems = filterBasketItems(context, promotion, context.Basket.BasketItems, null);
                if (filteredBasketItems.Count == 0)
                {
                    context.HandlerContext.addPromotionReason(new PromotionReason(promotion, PromotionReasonType.BasketItem));
                    items.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Keeps the basket items a promotion could use, either as spend or as redemption products.
        /// It first applies the rule filter for this group's model combination, then drops items
        /// already carrying a redemption discount and items with zero money.
        /// </summary>
        public override IList<BasketItem> filterBasketItems(DiscountContext context, PromotionRuleConfiguration promotion,
                IList<BasketItem> basketItems, ExpectedMatchingRuleItem expectedItem)
        {
            PromotionProductRedemptionGroup promotionProductRedemptionGroup = (PromotionProductRedemptionGroup)promotion;
            // Built only to ask the rule filter which items may combine with these models; it is
            // not applied.
            DiscountCompositeGroup initMainDcGroup = initDiscountCompositeGroup(context, promotionProductRedemptionGroup, false);
            basketItems = context.HandlerContext.RuleFilter.basketItemsEnjoyDiscountModel(basketItems, initMainDcGroup);

            basketItems = basketItems.Where(i => !i.hasDiscountType(DiscountType.PROMOTION_PRODUCT_REDEMPTION)).ToList();
            basketItems = basketItems.Where(i => (
                i.getTotalMoney(DiscountMode.Enjoy_Promotion) != decimal.Zero
            )).ToList();

            if (basketItems.Count <= 0)
            {
                return basketItems;
            }
            List<long> keptProductUids = new List<long>();
            PromotionProductSelectionRule promotionProductSelectionRule = DataProviderManager.DataProvider.getPromotionProductSelectionRule(
                promotionProductRedemptionGroup.PromotionProductSelectionRuleUid, context.UserId);
            // Spend products are the ones passing the selection rule. Every product named in any
            // option package is added to the same keep list.
            List<long> productUids = PromotionProductSelectionFilter.filter(basketItems, promotionProductSelectionRule).Select(i => i.ProductUid).ToList();
            keptProductUids.AddRange(productUids);
            foreach (PromotionOptionPackage optionPackage in promotionProductRedemptionGroup.PromotionOptionPackages)
            {
                foreach (var productRedemption in optionPackage.PromotionProductRedemptions)
                {
                    keptProductUids.Add(productRedemption.ProductUid);
                }
            }

            // Removes, walking backwards, any item whose product is on neither list.
            for (int i = basketItems.Count - 1; i >= 0; i--)
            {
                BasketItem basketItem = basketItems[i];
                if (!keptProductUids.Contains(basketItem.ProductUid))
                {
                    basketItems.RemoveAt(i);
                }
            }

            return basketItems;
        }

        /// <summary>
        /// True when the single item passes the selection rule or its product appears in any option
        /// package. This mirrors the final test in filterBasketItems, without the model, redemption
        /// and zero-money filters.
        /// </summary>
        public override bool isInScope(DiscountContext context, PromotionRuleConfiguration promotion, BasketItem basketItem)
        {
            PromotionProductRedemptionGroup promotionProductRedemptionGroup = (PromotionProductRedemptionGroup)promotion;
            IList<BasketItem> basketItems = new List<BasketItem> { basketItem };
            PromotionProductSelectionRule promotionProductSelectionRule = DataProviderManager.DataProvider.getPromotionProductSelectionRule(
                    promotionProductRedemptionGroup.PromotionProductSelectionRuleUid, context.UserId);
            IList<BasketItem> consumeBasketItems = PromotionProductSelectionFilter.filter(basketItems, promotionProductSelectionRule);
            if (consumeBasketItems.Count > 0)
            {
                return true;
            }

            foreach (PromotionOptionPackage optionPackage in promotionProductRedemptionGroup.PromotionOptionPackages)
            {
                foreach (PromotionProductRedemptionNew productRedemption in optionPackage.PromotionProductRedemptions)
                {
                    if (productRedemption.ProductUid == basketItem.ProductUid)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
