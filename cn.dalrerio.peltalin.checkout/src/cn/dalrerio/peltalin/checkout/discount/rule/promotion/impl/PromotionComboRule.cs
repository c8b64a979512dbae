/*
 * Applies combination-price promotions: a group of option packages lists products and quantities,
 * the group sells for a combo price, and the difference is spread as discounts over the matched
 * basket lines. Configurations come from the data provider. filterPromotionsWithBasket narrows
 * them to the basket, and sortPromotions ranks each package's combos by basket price.
 * tryDoPromotion matches the group greedily against the available lines for up to
 * getStackableTimes rounds. Each matched round splits off the used quantities, regroups their
 * positions in DiscountBasketItems, and doPromotion derives the discount from the combo price or a
 * pass product's per-use price. Matching state lives in SelectPromotion objects: one per round for
 * the group, holding one per matched package, each holding the chosen lines and quantities.
 */
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.discount;
using cn.dalrerio.peltalin.checkout.discount.rule.promotion;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion.impl
{
    public class PromotionComboRule: PromotionDSLRule
    {
        /// <summary>
        /// Each construction calls addRule with the new instance, so creating the rule is enough to
        /// hand it to DiscountRegistrator.Instance.
        /// </summary>
        public PromotionComboRule()
            : base()
        {
            DiscountRegistrator.Instance.addRule(this);
        }

        public override DiscountModelType getDiscountModelType()
        {
            return DiscountModelType.PROMOTION_COMBO;
        }

        /// <summary>
        /// The query parameters are passed to the provider unchanged, and each returned
        /// PromotionComboGroup is cast to the base configuration type, so an empty provider list
        /// gives an empty result.
        /// </summary>
        public override List<PromotionRuleConfiguration> loadPromotions(int? userId,
             DateTime? date, Int64? promotionCouponUid)
        {
            IList<PromotionComboGroup> list = DataProviderManager.DataProvider.getPromotionComboGroups(
                userId, date, promotionCouponUid);
            return list.Cast<PromotionRuleConfiguration>().ToList();
        }

        /// <summary>
        /// With clonePromotion true the model holds what Clone returned instead of the passed
        /// instance. When the user's combo switch is on, a PROMOTION_PRODUCT_DISCOUNT model is
        /// attached as a combined model next to the combo model.
        /// </summary>
        public override DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context, 
            PromotionRuleConfiguration promotion, bool clonePromotion = false)
        {
            DiscountModel discountModel = new DiscountModel(getDiscountModelType(), 
                clonePromotion ? promotion.Clone<PromotionComboGroup>() : promotion);
            DiscountCompositeGroup discountCompositeGroup = new DiscountCompositeGroup(discountModel);
            if (DiscountSwitch.comboSuperProductDiscount(context.UserId))
            {
                // 商品特权折扣
                discountCompositeGroup
                    .addCombinedDiscountModel(new DiscountModel(DiscountModelType.PROMOTION_PRODUCT_DISCOUNT));
            }
            return discountCompositeGroup;
        }

        /// <summary>
        /// Rejects only when no rule was explicitly expected and the user's auto-match switch is
        /// off; an expected item is always accepted here, and result, promotion and doPromotion are
        /// not consulted.
        /// </summary>
        public override bool checkCalculate(DiscountContext context, DiscountResult result, 
            PromotionRuleConfiguration promotion, ExpectedMatchingRuleItem expectedItem, bool doPromotion = true)
        {
            // 自动匹配开关
            if (expectedItem == null && !DiscountSwitch.comboShallAutoMatch(context.UserId))
            {
                return false;
            }
            return true;
        }

        public override bool tryDoPromotion(DiscountPretreatorContext pretreatorContext)
        {
            DiscountContext context = pretreatorContext.DiscountContext;
            DiscountResult result = pretreatorContext.DiscountResult;
            PromotionComboGroup comboGroup = pretreatorContext.PromotionRule as PromotionComboGroup;
            IList<BasketItem> availableBasketItems = pretreatorContext.BasketItems;
            ExpectedMatchingRuleItem discountRuleSelect = pretreatorContext.ExpectedRuleItem;
            Int32 stackableTimes = pretreatorContext.StackableTimes;
            // Lines are sorted ascending by the sort calculator unless the caller bound both rule
            // and basket lines, in which case their given order is kept; because matching takes
            // lines in list order, this decides which lines are consumed first.
            if (discountRuleSelect == null || discountRuleSelect.BindType != ExpectedMatchingBindType.RuleAndBasketType)
            {
                context.HandlerContext.SortCalculator.sort(availableBasketItems, BasketItemSortType.ASC);
            }

            bool ret = false;
            // Each round matches a fresh SelectPromotion for the group, so the quantities counted
            // as used during matching restart at zero every round. The loop ends at the first
            // round that fails to match; when DoPromotion is false it also ends after the first
            // match, returning true without splitting or applying anything.
            for (Int32 i = 0; i < stackableTimes; i++)
            {
                SelectPromotion comboGroupSelect = new SelectPromotion(comboGroup, 1);
                // 匹配优惠组
                if (tryMatchPromotionOptionPackages(context, comboGroupSelect,
                    availableBasketItems, discountRuleSelect))
                {
                    ret = true;
                    // These steps must run in this order: splitting replaces each selection's line
                    // with the split one, which positioning then looks up in DiscountBasketItems
                    // and doPromotion charges.
                    if (pretreatorContext.DoPromotion)
                    {
                        //对商品进行拆分，用于叠加
                        splitAvailableBasketItems(pretreatorContext, comboGroupSelect);
                        // 设置商品的位置
                        setComboBasketItemPosition(pretreatorContext, comboGroupSelect);
                        // 执行优惠
                        doPromotion(context, result, comboGroupSelect, discountRuleSelect);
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
            // Reached only when the very first round failed, so a group that matched at least once
            // records no failure reason even if later rounds did not match.
            if (!ret)
            {
                // 添加一条优惠信息，用于展示优惠未匹配的原因
                context.HandlerContext.addPromotionReason(result, 
                    new PromotionReason(comboGroup, PromotionReasonType.BasketItem));
            }
            return ret;
        }

        // 对商品进行拆分，用于优惠叠加
        private void splitAvailableBasketItems(DiscountPretreatorContext pretreatorContext,
            SelectPromotion comboGroupSelect)
        {
            // For each chosen line, BasketItemUtil.splitBasketItem splits off the selection's
            // UseQuantity; the selection is then pointed at the returned line and that line is
            // handed to moveToTrg, so later steps work on the returned line rather than the one it
            // was taken from.
            foreach (var optionPackageSelect in comboGroupSelect.SubItems)
            {
                foreach (var basketItemSelect in optionPackageSelect.SelectBasketItems)
                {
                    BasketItem basketItem = BasketItemUtil.splitBasketItem(pretreatorContext.DiscountResult,
                        basketItemSelect.BasketItem, basketItemSelect.UseQuantity);
                    basketItemSelect.BasketItem = basketItem;
                    pretreatorContext.moveToTrg(basketItem);
                }
            }
        }

        // 设置商品的位置
        private void setComboBasketItemPosition(DiscountPretreatorContext pretreatorContext,
            SelectPromotion comboGroupSelect)
        {
            // The cast requires DiscountBasketItems to be a List<BasketItem>. index holds the
            // largest position seen among earlier packages' lines, and any line of a later package
            // found before it is moved behind it, so each package's lines follow those of the
            // packages before it.
            List<BasketItem> basketItems = (List<BasketItem>)pretreatorContext.DiscountResult.DiscountBasketItems;
            int index = -1;// 优惠组中最小位置的商品
            // 选择组合优惠商品
            foreach (var optionPackageSelect in comboGroupSelect.SubItems)
            {
                // attachIndex records positions as found before the move, and index only ever
                // rises; since index starts at -1, the first package never moves anything.
                var attachIndex = -1;//优惠中的最大位置
                foreach (var basketItemSelect in optionPackageSelect.SelectBasketItems)
                {
                    BasketItem basketItem = basketItemSelect.BasketItem;
                    int newIndex = basketItems.IndexOf(basketItem);
                    if (index > newIndex)
                    {
                        basketItems.RemoveAt(newIndex);
                        // Removing the line shifts later lines left by one, so inserting at index
                        // places it directly after the line that was at index. With [A,B,C,D],
                        // index 2 and A in a later package: removal gives [B,C,D], insertion gives
                        // [B,C,A,D]. When index is at or past the end the line is appended
                        // instead.
                        if (basketItems.Count <= index)
                        {
                            basketItems.Add(basketItem);
                        }
                        else
                        {
                            basketItems.Insert(index, basketItem);
                        }
                    }

                    if (attachIndex < newIndex)
                    {
                        attachIndex = newIndex;
                    }
                }
                if (attachIndex > index)
                {
                    index = attachIndex;
                }
            }
        }

        // 选择优惠组
        private bool tryMatchPromotionOptionPackages(DiscountContext context, SelectPromotion comboGroupSelect,
            IList<BasketItem> availableBasketItems, ExpectedMatchingRuleItem discountRuleSelect)
        {
            // Packages are matched in configuration order and each must succeed; the first failing
            // package returns false, leaving earlier packages in the SubItems of a select that
            // tryDoPromotion then drops.
            PromotionComboGroup comboGroup = (PromotionComboGroup)comboGroupSelect.Promotion;
            foreach (var optionPackage in comboGroup.PromotionOptionPackages)
            {
                // 选择优惠选择组
                SelectPromotion optionPackageSelect = new SelectPromotion(optionPackage, 1);
                // 固定数量
                if (optionPackage.OptionQuantity != null && optionPackage.OptionQuantity == 0)
                {
                    // 匹配优惠选择组中的全部项
                    if (!tryMatchFixedPromotionOptionPackage(comboGroupSelect, optionPackageSelect,
                        availableBasketItems, discountRuleSelect))
                    {
                        return false;
                    }
                }
                else
                {
                    // 匹配优惠选择组中部分项
                    if (!tryMatchSelectPromotionOptionPackage(comboGroupSelect, optionPackageSelect,
                        availableBasketItems, discountRuleSelect))
                    {
                        return false;
                    }
                }
                // A package joins SubItems only after it fully matched, so while it is being
                // matched its own selections are read through optionPackageSelect next to the
                // group's count.
                comboGroupSelect.SubItems.Add(optionPackageSelect);
            }
            return true;
        }

        // 选择优惠组中部分项
        private bool tryMatchSelectPromotionOptionPackage(SelectPromotion comboGroupSelect,
            SelectPromotion optionPackageSelect, IList<BasketItem> availableBasketItems,
            ExpectedMatchingRuleItem discountRuleSelect)
        {
            // Combos are tried in list order, which sortPromotions sets to descending basket
            // price. Each combo is matched repeatedly until it fails or the count reaches
            // OptionQuantity, then the next combo takes over. For OptionQuantity 3: combo A
            // matches twice and then runs short, combo B matches once, the count reaches 3 and the
            // package succeeds. The equality checks stop the count exactly at OptionQuantity.
            PromotionOptionPackage optionPackage = (PromotionOptionPackage)optionPackageSelect.Promotion;
            decimal optionQuantity = 0;
            bool ret = false;
            foreach (var promotionCombo in optionPackage.PromotionCombos)
            {
                while (tryMatchPromotionCombo(comboGroupSelect, optionPackageSelect,
                    promotionCombo, availableBasketItems, discountRuleSelect))
                {
                    optionQuantity += 1;
                    //数量满足了就停止
                    if (optionQuantity == optionPackage.OptionQuantity)
                    {
                        break;
                    }
                }
                if (optionQuantity == optionPackage.OptionQuantity)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        // 选择优惠组中全部项
        private bool tryMatchFixedPromotionOptionPackage(SelectPromotion comboGroupSelect, 
            SelectPromotion optionPackageSelect, IList<BasketItem> availableBasketItems,
            ExpectedMatchingRuleItem discountRuleSelect)
        {
            // Every combo must match once, in order. The first failure returns false, and the
            // selections already added for earlier combos stay in optionPackageSelect but are
            // dropped with the round.
            PromotionOptionPackage optionPackage = (PromotionOptionPackage)optionPackageSelect.Promotion;
            bool ret = true;
            //优惠组合中如果有一个组合商品没有校验通过就停止
            foreach (var promotionCombo in optionPackage.PromotionCombos)
            {
                if (!tryMatchPromotionCombo(comboGroupSelect, optionPackageSelect,
                    promotionCombo, availableBasketItems, discountRuleSelect))
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }

        // 检测优惠组合中的商品是否已经满足商品
        private bool tryMatchPromotionCombo(SelectPromotion comboGroupSelect,
            SelectPromotion optionPackageSelect, PromotionCombo promotionCombo,
            IList<BasketItem> availableBasketItems,
            ExpectedMatchingRuleItem discountRuleSelect)
        {
            // 检测期望规则中的数据是否满足
            if (discountRuleSelect != null && !hasExpectedBasketItem(comboGroupSelect, optionPackageSelect,
                promotionCombo, availableBasketItems, discountRuleSelect))
            {
                return false;
            }

            // 检测商品是否满足优惠
            IList<SelectBasketItem> basketItemsSelect = new List<SelectBasketItem>();
            // Takes quantity from each line with the combo's product, in list order. Each line
            // gives the smaller of what is still needed and what it has left after this group's
            // and package's earlier use. Need 3, line X quantity 2 with 1 used, line Y quantity 5:
            // X gives 1, Y gives 2 and the need reaches 0. Selections are collected locally and
            // added to the package only when the full quantity is found, so a shortfall leaves the
            // package unchanged.
            decimal? useQuantity = promotionCombo.ProductQuantity;
            foreach (var basketItem in availableBasketItems)
            {
                if (promotionCombo.ProductUid != basketItem.ProductUid)
                {
                    continue;
                }
                //tempUseQuantity表示在单个优惠组合中已经使用了的数量
                decimal? tempUseQuantity = getUseQuantity(basketItem, comboGroupSelect, optionPackageSelect);
                //canUseQuantity表示可用于匹配的数量
                decimal? canUseQuantity = basketItem.Quantity - tempUseQuantity;
                // A null use count makes canUseQuantity null, which GetValueOrDefault turns into
                // 0, so the line is skipped like a fully used one.
                if (canUseQuantity.GetValueOrDefault() <= 0)
                {
                    continue;
                }

                //获取其中一项最小值
                decimal? minUseQuantity = canUseQuantity;
                if (useQuantity.Value < canUseQuantity)
                {
                    minUseQuantity = useQuantity;
                }
                basketItemsSelect.Add(new SelectBasketItem(basketItem, minUseQuantity.Value) { Promotion = promotionCombo });
                useQuantity = useQuantity - minUseQuantity;
                if (useQuantity <= 0)
                {
                    break;
                }
            }
            // When no line carries the product, useQuantity still holds ProductQuantity, so the
            // combo counts as matched only if that quantity is zero or less.
            bool ret = useQuantity <= 0;
            if (ret)
            {
                foreach (SelectBasketItem basketItemSelect in basketItemsSelect)
                {
                    optionPackageSelect.addSelectBasketItem(basketItemSelect);
                }
            }
            return ret;
        }

        // 检测是否与期望规则中的商品一致
        private bool hasExpectedBasketItem(SelectPromotion comboGroupSelect,
            SelectPromotion optionPackageSelect, PromotionCombo promotionCombo,
            IList<BasketItem> availableBasketItems, 
            ExpectedMatchingRuleItem discountRuleSelect)
        {
            // An expected item without basket lines puts no limit on matching.
            if (discountRuleSelect.BasketItems.Count <= 0)
            {
                return true;
            }

            decimal? quantity = promotionCombo.ProductQuantity;

            // 期望匹配中的商品
            IDictionary<Int64, decimal?> expectedProductDict =
                BasketItemUtil.groupQuantityByProductUid(discountRuleSelect.BasketItems);
            decimal? expectedQuantity;
            // Expected quantity of the combo's product, summed over the expected lines, minus what
            // this group and package already use of it across the available lines, must cover the
            // combo's quantity. Expected 4, used 2, combo needs 3: 2 is left, which is less than
            // 3, so false. A product absent from the expected lines always fails.
            if (expectedProductDict.TryGetValue(promotionCombo.ProductUid, out expectedQuantity))
            {
                IList<BasketItem> basketItems = BasketItemUtil.getItemsByProductUid(
                    availableBasketItems, promotionCombo.ProductUid);
                decimal? useExpectedQuantity = 0;
                foreach (var basketItem in basketItems)
                {
                    // 组合商品使用商品的数量
                    useExpectedQuantity += comboGroupSelect.getUseQuantity(basketItem) +
                        optionPackageSelect.getUseQuantity(basketItem);
                }
                decimal? leftExpectedQuantity = expectedQuantity - useExpectedQuantity;
                if (leftExpectedQuantity.GetValueOrDefault() >= quantity)
                {
                    return true;
                }
            }
            return false;
        }

        private decimal? getUseQuantity(BasketItem basketItem, SelectPromotion comboGroupSelect,
            SelectPromotion optionPackageSelect)
        {
            // Use of the line by packages already in the group plus by the package being matched;
            // if either part is null the sum is null.
            decimal? useQuantity = comboGroupSelect.getUseQuantity(basketItem);
            useQuantity = useQuantity + optionPackageSelect.getUseQuantity(basketItem);
            return useQuantity;
        }

        private void doPromotion(DiscountContext context, DiscountResult result,
            SelectPromotion comboGroupSelect, ExpectedMatchingRuleItem expectedRuleItem)
        {
            // Asks for a cloned composite group, so the pass-product uid written below goes to the
            // configuration Clone returned, not to the group being matched.
            DiscountCompositeGroup discountCompositeGroup =
                initDiscountCompositeGroup(context,
                (PromotionComboGroup)comboGroupSelect.Promotion, true);
            PromotionComboGroup comboGroup =
                (PromotionComboGroup)discountCompositeGroup.DiscountModel.PromotionRuleConfiguration;
            PassProduct passProduct = getAvailablePassProduct(result, comboGroup);
            if (passProduct != null)
            {
                // 记录使用了统一团购次数
                discountCompositeGroup.DiscountModel.PromotionRuleConfiguration.CustomerPassProduct.Uid 
                    = passProduct.CustomerPassProductUid;
            }
            // The model key describes the group, the pass product and the per-use shape of the
            // match. The selection's UseCount is added to the composite group, and the expected
            // item is recorded with that same count.
            discountCompositeGroup.DiscountModel.ModelKey = getModelKey(comboGroupSelect, passProduct);
            discountCompositeGroup.addUseCount(comboGroupSelect.UseCount);

            if (expectedRuleItem != null)
            {
                discountCompositeGroup.addExpectedRuleItem(
                    new ExpectedMatchedRuleItem(expectedRuleItem, comboGroupSelect.UseCount));
            }

            // The discount is the group's original total minus the combo price, capped at what is
            // still payable after earlier discounts. Original 100, discounted 90, combo price 60
            // gives 40; a combo price of 5 would give 95, capped to 90.
            decimal? groupDiscountedSellMoney = comboGroupSelect.getTotalDiscountedSellMoney();
            decimal? comboPrice = getComboPrice(result, context, comboGroup, passProduct);
            decimal? maxDiscountMoney = comboGroupSelect.getTotalOriginalSellMoney() - comboPrice;
            if (maxDiscountMoney > groupDiscountedSellMoney)
            {
                maxDiscountMoney = groupDiscountedSellMoney;
            }
            // The cap is shared over the packages in proportion to their discounted money, each
            // share rounded. The package at which the remaining total reaches zero takes whatever
            // is left of the cap, so the rounded shares add up to the cap, and any package after
            // it gets 0. Cap 12 over packages worth 30 and 60: the first gets 12*30/90 = 4, the
            // second the remaining 8.
            decimal? leftTotalDiscountMoney = groupDiscountedSellMoney;
            decimal? curMaxDiscountMoney = maxDiscountMoney;
            //在叠加到最后一轮会报分配优惠金额错误的问题;先把优惠金额分摊到各个优惠组(根据他们的优惠总金额得到权重)
            for (int index = 0; index < comboGroupSelect.SubItems.Count; index++)
            {
                SelectPromotion selectPromotion = comboGroupSelect.SubItems[index];
                decimal? totalDiscountedSellMoney = selectPromotion.getTotalDiscountedSellMoney();
                leftTotalDiscountMoney -= totalDiscountedSellMoney;
                if (leftTotalDiscountMoney.GetValueOrDefault() == 0)
                {
                    doPromotionOptionPackageSelect(context, result, discountCompositeGroup, selectPromotion, curMaxDiscountMoney);
                    curMaxDiscountMoney = 0;
                }
                else
                {
                    // A zero group total gives a share of 0 instead of dividing by zero.
                    decimal? discountMoney =
                        groupDiscountedSellMoney.GetValueOrDefault() == 0 ?
                        0 :
                        NumberUtil.getMoneyAfterRound
                        (
                            (maxDiscountMoney * totalDiscountedSellMoney / groupDiscountedSellMoney)
                        );

                    doPromotionOptionPackageSelect(context, result, discountCompositeGroup, selectPromotion, discountMoney);

                    curMaxDiscountMoney -= discountMoney;
                }
            }
        }

        /// <summary>
        /// Appends the group uid, the pass product's customer uid when there is one, then for each
        /// package its uid and, per match key, the quantity per use followed by the key. The result
        /// is hashed by StringHelperClass.getMd5Str32. The SortedDictionary puts keys in the same
        /// order whatever order the lines were selected in.
        /// </summary>
        private String getModelKey(SelectPromotion selectPromotionGroup, PassProduct passProduct)
        {
            PromotionComboGroup promotionComboGroup = (PromotionComboGroup)selectPromotionGroup.Promotion;
            StringBuilder key = new StringBuilder();
            key.Append(promotionComboGroup.Uid);
            if (passProduct != null)
            {
                key.Append(passProduct.CustomerPassProductUid);
            }

            foreach (var promotionOptionPackage in selectPromotionGroup.SubItems)
            {
                var optionPackage = (PromotionOptionPackage)promotionOptionPackage.Promotion;
                key.Append(optionPackage.Uid);
                IDictionary<String, decimal?> matchUse = new SortedDictionary<String, decimal?>();
                foreach (var basketItemSelect in promotionOptionPackage.SelectBasketItems)
                {
                    String matchKey = basketItemSelect.BasketItem.getMatchKey();
                    decimal? use = 0;
                    // On a miss TryGetValue leaves use null, and null plus a quantity stays null,
                    // so use is reset to 0 first.
                    if (!matchUse.TryGetValue(matchKey, out use))
                    {
                        use = 0;
                    }
                    matchUse[matchKey] = use + basketItemSelect.UseQuantity;
                }
                foreach (var matchKey in matchUse.Keys)
                {
                    // Dividing the summed quantity by the package's UseCount gives the quantity
                    // one use takes.
                    decimal? quantityPerUse = matchUse[matchKey] / promotionOptionPackage.UseCount;
                    key.Append(quantityPerUse);
                    key.Append(matchKey);
                }
            }

            return StringHelperClass.getMd5Str32(key.ToString());
        }

        private void doPromotionOptionPackageSelect(DiscountContext context, DiscountResult result,
            DiscountCompositeGroup discountCompositeGroup,
            SelectPromotion optionPackageSelect, decimal? discountMoney)
        {

            // Shares discountMoney over the package's lines in proportion to their discounted
            // money, walking from the last selection to the first. The line at which the remaining
            // total reaches zero receives the rest, so the rounded shares add up to discountMoney.
            // Usually that is the first line. Ten over lines worth 20 then 30: the line worth 30
            // gets 10*30/50 = 6, the line worth 20 the remaining 4.
            decimal? packageDiscountedSellMoney = optionPackageSelect.getTotalDiscountedSellMoney();
            decimal? leftTotalSellMoney = packageDiscountedSellMoney;
            decimal? maxDiscountMoney = discountMoney;
            for (int index = optionPackageSelect.SelectBasketItems.Count - 1; index >= 0; index--)
            {
                SelectBasketItem basketItemSelect = optionPackageSelect.SelectBasketItems[index];
                decimal? totalDiscountedSellMoney = basketItemSelect.getDiscountedSellMoney();
                leftTotalSellMoney -= totalDiscountedSellMoney;
                if (leftTotalSellMoney.GetValueOrDefault() == 0)
                {
                    addDiscountComposites(result, discountCompositeGroup, basketItemSelect, maxDiscountMoney);
                    maxDiscountMoney = 0;
                }
                else
                {
                    var money = packageDiscountedSellMoney.GetValueOrDefault() == 0 ?
                        0 :
                        NumberUtil.getMoneyAfterRound(discountMoney * totalDiscountedSellMoney / packageDiscountedSellMoney);

                    addDiscountComposites(result, discountCompositeGroup, basketItemSelect, money);
                    maxDiscountMoney -= money;
                }
            }
        }

        private void addDiscountComposites(DiscountResult result, DiscountCompositeGroup discountCompositeGroup,
            SelectBasketItem basketItemSelect, decimal? discountMoney)
        {
            BasketItem basketItem = basketItemSelect.BasketItem;
            // Money and unit price after earlier discounts; every composite written here uses them
            // as its credential values.
            decimal? totalSellMoney = basketItem.getSellMoneyAfterDiscount();
            decimal? sellPrice = basketItem.getSellPriceAfterDiscount();
            // With a customer pass product open, two composites are written. A PROMOTION_COMBO
            // marker has rate 100 and zero money. A CUSTOMER_PASS_PRODUCT_DISCOUNT composite
            // carries the whole share, and AdditionMoney is not applied.
            if (discountCompositeGroup.DiscountModel.PromotionRuleConfiguration.isOpenCustomerPassProduct())
            {
                DiscountComposite discountComposite = new DiscountComposite(discountCompositeGroup, basketItem);
                discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                discountComposite.SubjectType = SubjectType.Goods;
                discountComposite.CalculateType = CalculateType.Money;
                discountComposite.DiscountType = DiscountType.PROMOTION_COMBO;
                discountComposite.Quantity = basketItem.Quantity;
                discountComposite.DiscountPrice = 0;
                discountComposite.Discount = 100;
                discountComposite.DiscountMoney = 0;
                discountComposite.CredentialPrice = sellPrice;
                discountComposite.CredentialMoney = totalSellMoney;
                basketItem.addDiscountComposite(discountComposite);

                DiscountComposite passProductDiscountComposite = new DiscountComposite(
                    discountCompositeGroup, basketItem);
                passProductDiscountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                passProductDiscountComposite.SubjectType = SubjectType.Goods;
                passProductDiscountComposite.CalculateType = CalculateType.Money;
                passProductDiscountComposite.DiscountType = DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT;
                passProductDiscountComposite.Quantity = basketItem.Quantity;
                // The rate is the percentage still payable, 100 when the line's money is zero; the
                // discount price is the unit price minus the rounded unit price still payable.
                // Money 50 for 2 units at 25 with a share of 10 gives rate 80 and discount price
                // 25 - 20 = 5.
                passProductDiscountComposite.Discount = totalSellMoney.GetValueOrDefault() == 0 ?
                    100 :
                    NumberUtil.getRateAfterRound((totalSellMoney - discountMoney) / totalSellMoney * 100);
                passProductDiscountComposite.DiscountMoney = discountMoney;
                passProductDiscountComposite.DiscountPrice = sellPrice
                    - NumberUtil.getPriceAfterRound((totalSellMoney - discountMoney) / basketItem.Quantity);
                passProductDiscountComposite.CredentialPrice = sellPrice;
                passProductDiscountComposite.CredentialMoney = totalSellMoney;

                basketItem.addDiscountComposite(passProductDiscountComposite);
            }
            else
            {

                // Without a pass product, the combo's AdditionMoney per unit is rounded and taken
                // off the share first. A share of 10 with AdditionMoney 1 and quantity 2 leaves 8
                // on the composite.
                PromotionCombo promotionCombo = (PromotionCombo)basketItemSelect.Promotion;
                discountMoney = discountMoney - NumberUtil.getMoneyAfterRound(
                    promotionCombo.AdditionMoney * basketItem.Quantity);

                DiscountComposite discountComposite = new DiscountComposite(discountCompositeGroup, basketItem);
                discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                discountComposite.SubjectType = SubjectType.Goods;
                discountComposite.CalculateType = CalculateType.Money;
                discountComposite.DiscountType = DiscountType.PROMOTION_COMBO;
                discountComposite.Quantity = basketItem.Quantity;
                discountComposite.Discount = totalSellMoney.GetValueOrDefault() == 0 ?
                    100 :
                    NumberUtil.getRateAfterRound((totalSellMoney - discountMoney) / totalSellMoney * 100);
                discountComposite.DiscountMoney = discountMoney;
                discountComposite.DiscountPrice = sellPrice
                    - NumberUtil.getPriceAfterRound((totalSellMoney - discountMoney) / basketItem.Quantity);
                discountComposite.CredentialPrice = sellPrice;
                discountComposite.CredentialMoney = totalSellMoney;
                basketItem.addDiscountComposite(discountComposite);
            }
        }

        /// <summary>
        /// Starts unlimited. An open promotion coupon limits rounds to CouponUsageNum times the
        /// number of such coupons in the credential, stays unlimited when CouponUsageNum is null,
        /// and drops to 0 without a coupon. Two coupons with CouponUsageNum 3 give 6.
        /// </summary>
        public override int getStackableTimes(DiscountContext context, DiscountResult result,
            PromotionRuleConfiguration item, ExpectedMatchingRuleItem expectedItem)
        {
            PromotionComboGroup comboGroup = (PromotionComboGroup)item;
            int stackableTimes = int.MaxValue;
            //统一团购券
            if (comboGroup.isOpenPromotionCoupon())
            {
                int couponSize = context.DiscountCredential
                    .getCouponSize(comboGroup.PromotionCoupon.Uid);
                if (couponSize > 0)
                {
                    stackableTimes = !comboGroup.CouponUsageNum.HasValue
                        ? int.MaxValue : comboGroup.CouponUsageNum.Value * couponSize;
                }else{
                    stackableTimes = 0;
                }
            }
            //团购卡
            if (comboGroup.PromotionRule.UseType == 3)
            {
                int? canUseCount = getPassProductTimeCount(result, comboGroup);
                // When UseType is 3, or the context allows only pass products, the limit is
                // lowered to the remaining pass-product uses, 0 when none apply; with 6 from
                // coupons and 4 pass uses left the result is 4.
                stackableTimes = Math.Min(
                    stackableTimes, canUseCount == null ? 0 : canUseCount.Value);
            }
            else if (context.IsOnlyPassProduct)
            {
                int? canUseCount = getPassProductTimeCount(result, comboGroup);
                stackableTimes = Math.Min(
                    stackableTimes, canUseCount == null ? 0 : canUseCount.Value);
            }
            return stackableTimes;
        }

        private Dictionary<Int64, decimal> getBasketItemPrice(IList<BasketItem> basketItems)
        {
            // Keeps the first line's SellPrice for each product; later lines of the same product
            // do not change it.
            Dictionary<Int64, decimal> priceDict = new Dictionary<Int64, decimal>();
            foreach (BasketItem basketItem in basketItems)
            {
                if (!priceDict.ContainsKey(basketItem.ProductUid))
                {
                    priceDict[basketItem.ProductUid] = basketItem.SellPrice.Value;
                }
            }
            return priceDict;
        }

        private IDictionary<PromotionCombo, decimal> getSortPromotionComboWeight(
            Dictionary<Int64, decimal> priceDict, IList<PromotionCombo> groups)
        {
            // A combo whose product has no basket price gets decimal.MaxValue, which the
            // comparator ranks ahead of every priced combo.
            IDictionary<PromotionCombo, decimal> orderPromotionOptionPackages =
                new Dictionary<PromotionCombo, decimal>();
            foreach (PromotionCombo combo in groups)
            {
                decimal price;
                if (!priceDict.TryGetValue(combo.ProductUid, out price))
                {
                    price = decimal.MaxValue;
                }
                orderPromotionOptionPackages[combo] = price;
            }

            return orderPromotionOptionPackages;
        }

        /// <summary>
        /// Orders combos by descending weight and breaks ties by position in the list given at
        /// construction; List.Sort is not stable, so the index tie-break keeps equal-priced combos
        /// in their configured order.
        /// </summary>
        private class PromotionComboComparator : IComparer<PromotionCombo>
        {
            private IDictionary<PromotionCombo, decimal> weight;
            private Dictionary<PromotionCombo, int> groupDict;
            public PromotionComboComparator(
                IDictionary<PromotionCombo, decimal> weight, IList<PromotionCombo> groups)
            {
                this.weight = weight;
                this.groupDict = new Dictionary<PromotionCombo, int>(groups.Count);
                for (int index = 0; index < groups.Count; index++)
                {
                    groupDict[groups[index]] = index;
                }
            }
            public virtual int Compare(PromotionCombo lhs, PromotionCombo rhs)
            {
                decimal lhsWeight = weight[lhs];
                decimal rhsWeight = weight[rhs];
                int ret = -1 * lhsWeight.CompareTo(rhsWeight);
                if (ret == 0)
                {
                    ret = groupDict[lhs] - groupDict[rhs];
                }
                return ret;
            }
        }

        // 获取可用的通票
        private Int32? getPassProductTimeCount(DiscountResult result,
            PromotionComboGroup promotionComboGroup)
        {
            // Returns null when there is no customer, pass products are not applied, or no list is
            // available. Otherwise it sums each pass bound to this group's rule: its
            // AvailableTimes minus the uses already recorded in result. It stays null when no pass
            // is bound, which getStackableTimes treats as 0. Passes with 3 and 2 times, the second
            // used once: 3 + 1 = 4.
            DiscountContext context = result.DiscountContext;
            if (context.Customer.Uid <= 0 || !context.ApplyPassProduct)
            {
                return null;
            }
            IList<PassProduct> passProducts
                = DiscountService.Instance.getAvailablePassProducts(result.DiscountContext);
            if (passProducts == null)
            {
                return null;
            }
            //累计可用次数
            Int32? canUsePassProductSize = null;
            foreach (var passProduct in passProducts)
            {
                //如果通票限定了可用的使用组合商品
                if (passProduct.PromotionRuleUid == null ||
                    passProduct.PromotionRuleUid <= 0)
                {
                    continue;
                }
                if (passProduct.PromotionRuleUid != promotionComboGroup.PromotionRule.Uid)
                {
                    continue;
                }

                Int32 available = passProduct.AvailableTimes;
                //除去已使用的次数
                available -= result.getPassProductCount(passProduct);

                if (canUsePassProductSize == null)
                {
                    canUsePassProductSize = available;
                }
                else
                {
                    canUsePassProductSize = canUsePassProductSize + available;
                }
            }
            return canUsePassProductSize;
        }

        // 获取可用的通票
        private PassProduct getAvailablePassProduct(DiscountResult result,
            PromotionComboGroup promotionComboGroup)
        {
            // Applies the same filters as getPassProductTimeCount but returns the first bound pass
            // with uses left, or null; doPromotion takes the uid and price from it.
            DiscountContext context = result.DiscountContext;
            if (context.Customer.Uid <= 0 || !context.ApplyPassProduct)
            {
                return null;
            }
            IList<PassProduct> passProducts
                = DiscountService.Instance.getAvailablePassProducts(result.DiscountContext);

            if (passProducts == null)
            {
                return null;
            }
            foreach (var passProduct in passProducts)
            {
                //如果通票限定了可用的使用组合商品
                if (passProduct.PromotionRuleUid == null ||
                    passProduct.PromotionRuleUid <= 0)
                {
                    continue;
                }
                if (passProduct.PromotionRuleUid != promotionComboGroup.PromotionRule.Uid)
                {
                    continue;
                }

                Int32 availableTimes = passProduct.AvailableTimes;
                //除去已使用的次数
                availableTimes -= result.getPassProductCount(passProduct);

                if (availableTimes <= 0)
                {
                    continue;
                }

                return passProduct;
            }
            return null;
        }

        // 获取组合价
        private decimal? getComboPrice(DiscountResult result, DiscountContext context,
            PromotionComboGroup promotionComboGroup, PassProduct passProduct)
        {
            // Without a pass product the configured ComboPrice applies.
            if (passProduct == null)
            {
                return promotionComboGroup.ComboPrice;
            }
            //获取统一团购卡改价后的优惠金额
            decimal? successPrice = passProduct.ActualPrice;
            if (successPrice == null)
            {
                successPrice = passProduct.Price;
            }
            Int32 times = passProduct.getTimes(context);
            // Each use costs the pass price divided by its times, rounded. The use that leaves
            // none remaining pays the price minus the other uses' rounded shares, so all uses add
            // up to the pass price. For 100 over 3 uses, if rounding gives 33.33, the last use
            // costs 33.34.
            var equalMoney = NumberUtil.getMoneyAfterRound(successPrice / times);
            //除去本次后剩余的次数
            Int32 remainingTimesAfterThis = passProduct.TotalAvailableTimes
                - result.getPassProductCount(passProduct) - 1;
            return remainingTimesAfterThis == 0 ? successPrice - equalMoney * (times - 1) : equalMoney;
        }

        public override void sortPromotions(DiscountContext context,
            List<PromotionRuleConfiguration> items)
        {
            if (items.Count <= 0)
            {
                return;
            }
            // After the base ordering of the promotions, each package's combo list is sorted in
            // place by descending basket price of its product, so matching tries the dearest
            // products first. The cast requires PromotionCombos to be a List<PromotionCombo>.
            base.sortPromotions(context, items);
            Dictionary<Int64, decimal> priceDict = getBasketItemPrice(context.Basket.BasketItems);
            foreach (var promotionRuleConfiguration in items)
            {
                PromotionComboGroup promotionComboGroup =
                    (PromotionComboGroup)promotionRuleConfiguration;
                //优惠组排序
                foreach (var promotionOptionPackage in promotionComboGroup.PromotionOptionPackages)
                {
                    List<PromotionCombo> promotionCombos =
                        (List<PromotionCombo>)promotionOptionPackage.PromotionCombos;
                    IDictionary<PromotionCombo, decimal> sortBasketWeights =
                        getSortPromotionComboWeight(priceDict, promotionCombos);
                    promotionCombos.Sort(
                        new PromotionComboComparator(sortBasketWeights, promotionCombos));
                }

            }
        }

        public override void filterPromotionsWithBasket(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            if (items.Count <= 0)
            {
                return;
            }

            IList<Int64?> productUids = BasketItemUtil.getProductUids(context.Basket.BasketItems);
            // Walks backwards so RemoveAt does not shift entries still to be visited. A group that
            // ends with no packages is removed and records a BasketItem reason.
            for (int index = items.Count - 1; index >= 0; index--)
            {
                PromotionComboGroup comboGroup = (PromotionComboGroup)items[index];
                //遍历购物车中的商品，过滤掉无法使用该优惠组合的可用组
                List<PromotionOptionPackage> optionPackages = new List<PromotionOptionPackage>();
                foreach (PromotionOptionPackage optionPackage in comboGroup.PromotionOptionPackages)
                {
                    List<PromotionCombo> combos = new List<PromotionCombo>();
                    // Combos whose product is absent are dropped. A fixed package (OptionQuantity
                    // 0) missing any product is emptied. A partial package is kept while one
                    // product is present, even if fewer than OptionQuantity.
                    foreach (PromotionCombo combo in optionPackage.PromotionCombos)
                    {
                        if (productUids.Contains(combo.ProductUid))
                        {
                            combos.Add(combo);
                        }
                        else
                        {
                            //固定数量的可用组中有商品不在购物车中，放弃该可用组
                            if (optionPackage.OptionQuantity == 0)
                            {
                                combos.Clear();
                                break;
                            }
                        }
                    }
                    if (combos.Count > 0)
                    {
                        PromotionOptionPackage clonePackage = optionPackage.Clone();
                        clonePackage.PromotionCombos = combos;
                        optionPackages.Add(clonePackage);
                    }
                    else
                    {
                        // A package left with no combos makes the whole group unusable, so all
                        // collected packages are discarded.
                        optionPackages.Clear();
                        break;
                    }
                }
                if (optionPackages.Count > 0)
                {
                    // The surviving group is replaced in items by a clone holding cloned packages
                    // with the narrowed combo lists.
                    PromotionComboGroup cloneGroup = comboGroup.Clone<PromotionComboGroup>();
                    cloneGroup.PromotionOptionPackages = optionPackages;
                    items[index] = cloneGroup;
                }else
                {
                    context.HandlerContext.addPromotionReason(
                        new PromotionReason(comboGroup, PromotionReasonType.BasketItem));
                    items.RemoveAt(index);
                }
            }
        }

        public override IList<BasketItem> filterBasketItems(DiscountContext context, 
            PromotionRuleConfiguration promotion, IList<BasketItem> basketItems, 
            ExpectedMatchingRuleItem expectedItem)
        {
            PromotionComboGroup promotionComboGroup = (PromotionComboGroup)promotion;

            // Built without cloning; the rule filter first keeps the lines that may take this
            // discount model, and an empty result returns at once.
            DiscountCompositeGroup discountCompositeGroup = 
                initDiscountCompositeGroup(context, promotionComboGroup);
            basketItems = context.HandlerContext.RuleFilter.
                basketItemsEnjoyDiscountModel(basketItems, discountCompositeGroup);
            if (basketItems.Count <= 0)
            {
                return basketItems;
            }
            List<Int64> productUids = new List<Int64>();
            foreach (var optionPackage in promotionComboGroup.PromotionOptionPackages)
            {
                foreach (var combo in optionPackage.PromotionCombos)
                {
                    productUids.Add(combo.ProductUid);
                }
            }
            // Walks backwards so RemoveAt is safe; a line stays only when its product appears in
            // some combo of some package.
            for (int index = basketItems.Count - 1; index >= 0; index--)
            {
                BasketItem basketItem = basketItems[index];
                if (!productUids.Contains(basketItem.ProductUid))
                {
                    basketItems.RemoveAt(index);
                }
            }
            return basketItems;
        }

        /// <summary>
        /// True as soon as any combo in any package names the line's product; packages, option
        /// quantities and combo quantities are not considered.
        /// </summary>
        public override bool isInScope(DiscountContext context, 
            PromotionRuleConfiguration promotion, BasketItem basketItem)
        {
            PromotionComboGroup promotionComboGroup = (PromotionComboGroup)promotion;
            foreach (var promotionOptionPackage in promotionComboGroup.PromotionOptionPackages)
            {
                foreach (var promotionCombo in promotionOptionPackage.PromotionCombos)
                {
                    if (promotionCombo.ProductUid == basketItem.ProductUid)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
