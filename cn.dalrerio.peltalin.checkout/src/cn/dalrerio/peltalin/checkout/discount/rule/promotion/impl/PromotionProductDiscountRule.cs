namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion.impl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    using cn.dalrerio.peltalin.checkout.data;
    using cn.dalrerio.peltalin.checkout.domain;
    using cn.dalrerio.peltalin.checkout.util;
    using cn.dalrerio.peltalin.checkout.vo;

    /// <summary>
    /// Rule for PROMOTION_PRODUCT_DISCOUNT groups; every PromotionRuleConfiguration passed to its
    /// overrides is cast to PromotionProductDiscountGroup, so feeding it another configuration type
    /// fails at the cast.
    /// </summary>
    public class PromotionProductDiscountRule : PromotionDSLRule
    {
        /// <summary>
        /// Creating an instance registers that instance with DiscountRegistrator.Instance as a side
        /// effect, so each new instance is handed to addRule again.
        /// </summary>
        public PromotionProductDiscountRule()
        {
            DiscountRegistrator.Instance.addRule(this);
        }

        /// <summary>
        /// Type tag for the main DiscountModel built in initDiscountCompositeGroup and for the data
        /// this rule loads.
        /// </summary>
        override public DiscountModelType getDiscountModelType()
        {
            return DiscountModelType.PROMOTION_PRODUCT_DISCOUNT;
        }

        /// <summary>
        /// Passes the user id, date and coupon uid straight to the data provider and upcasts each
        /// returned group to the base configuration type expected by the shared rule pipeline.
        /// </summary>
        override public List<PromotionRuleConfiguration> loadPromotions(int? userId, DateTime? date, long? promotionCouponUid)
        {
            var promotions = DataProviderManager.DataProvider.getPromotionProductDiscounts(userId, date, promotionCouponUid);

            return promotions.Cast<PromotionRuleConfiguration>().ToList();
        }

        /// <summary>
        /// With clonePromotion set, the model wraps a copy of the group, so later writes made in
        /// doPromotion (shopping card rule uid, privilege card item id) change the copy and not the
        /// shared configuration; filterBasketItems passes false because it only reads the group.
        /// </summary>
        override public DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context,PromotionRuleConfiguration promotion, bool clonePromotion=false)
        {
            var discountModel = new DiscountModel(this.getDiscountModelType(), clonePromotion ? promotion.Clone<PromotionProductDiscountGroup>() : promotion);
            var discountCompositeGroup = new DiscountCompositeGroup(discountModel);

            // A customer discount model is combined only when the rule allows enjoying the
            // customer discount alongside this promotion.
            if (promotion.PromotionRule.EnjoyCustomerDiscount)
            {
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.CUSTOMER_DISCOUNT));
            }

            // 使用购物卡算手工折扣，要放置在优先级之后
            if (promotion.isOpenShoppingCard())
            {
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.MANUAL_DISCOUNT));
            }

            return discountCompositeGroup;
        }

        /// <summary>
        /// Returns true when at least one round matched; with DoPromotion off it stops after the
        /// first successful match and changes nothing, so it works as a feasibility check. With
        /// stackableTimes 0, for example an open coupon with no coupons held, no round runs and a
        /// BasketItem reason is recorded.
        /// </summary>
        public override bool tryDoPromotion(DiscountPretreatorContext pretreatorContext)
        {
            var context = pretreatorContext.DiscountContext;
            var result = pretreatorContext.DiscountResult;
            var promotionGroup = pretreatorContext.PromotionRule as PromotionProductDiscountGroup;
            var availableBasketItems = pretreatorContext.BasketItems;
            var expectedItem = pretreatorContext.ExpectedRuleItem;

            var stackableTimes = pretreatorContext.StackableTimes;

            if (expectedItem == null || expectedItem.BindType != ExpectedMatchingBindType.RuleAndBasketType)
            {
                // Items are re-sorted only when there is no expected item bound to both rule and
                // basket type; DiscountHighPriceProductFirst null or 0 gives ASC, and 1 or more
                // gives DESC, the same choice initDiscountPrice makes.
                context.HandlerContext.SortCalculator.sort(availableBasketItems, promotionGroup.DiscountHighPriceProductFirst.GetValueOrDefault() < 1 ? BasketItemSortType.ASC : BasketItemSortType.DESC);
            }

            var promotionResult = false;

            // Each round starts a new SelectPromotion with count 1, so every stacked use gets its
            // own selection, composite group and use count; a round that matches nothing ends the
            // loop, since later rounds would see the same items.
            for (var j = 0; j < stackableTimes; j++)
            {
                var selectPromotionGroup = new SelectPromotion(promotionGroup, 1);
                var handleResult = this.tryMatchPromotionGroupDiscount(context, result, selectPromotionGroup,availableBasketItems);
                if (handleResult)
                {
                    promotionResult = true;
                    if (pretreatorContext.DoPromotion)
                    {
                        // Splitting comes first so that doPromotion and doShoppingCard attach
                        // their composites to the item returned for each selected quantity rather
                        // than to the original line.
                        this.splitAvailableBasketItems(pretreatorContext, selectPromotionGroup);

                        this.doPromotion(context, result, selectPromotionGroup,expectedItem);

                        this.doShoppingCard(context, result, selectPromotionGroup);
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

            // The reason is added only when no round matched; a partial success, such as one round
            // out of three, returns true without a reason.
            if (!promotionResult)
            {
                context.HandlerContext.addPromotionReason(result, new PromotionReason(promotionGroup, PromotionReasonType.BasketItem));
            }

            return promotionResult;
        }

        /// <summary>
        /// Replaces each selected BasketItem with the item returned by splitBasketItem for its
        /// UseQuantity and hands that item to moveToTrg, so the selection and the pretreator
        /// context both refer to the split item.
        /// </summary>
        private void splitAvailableBasketItems(DiscountPretreatorContext pretreatorContext, SelectPromotion selectPromotionGroup)
        {
            foreach (var selectPromotion in selectPromotionGroup.SubItems)
            {
                foreach (var selectBasketItem in selectPromotion.SelectBasketItems)
                {
                    var basketItem = BasketItemUtil.splitBasketItem(pretreatorContext.DiscountResult, selectBasketItem.BasketItem, selectBasketItem.UseQuantity);
                    selectBasketItem.BasketItem = basketItem;

                    pretreatorContext.moveToTrg(basketItem);
                }
            }
        }

        /// <summary>
        /// An open promotion coupon sets the number of rounds to the number of matching coupons
        /// held; for example 3 coupons allow 3 rounds, and 0 coupons give 0 rounds. Without a
        /// coupon the group runs once.
        /// </summary>
        public override int getStackableTimes(DiscountContext context, DiscountResult result, PromotionRuleConfiguration item,
            ExpectedMatchingRuleItem expectedItem)
        {
            var promotionGroup = (PromotionProductDiscountGroup)item;
            var stackableTimes = 1;
            if (promotionGroup.isOpenPromotionCoupon())
            {
                var couponSize = context.DiscountCredential.getCouponSize(promotionGroup.PromotionCoupon.Uid);
                if (couponSize > 0)
                {
                    stackableTimes = couponSize;
                }
                else
                {
                    stackableTimes = 0;
                }
            }

            return stackableTimes;
        }

        /**
     *
     * @param context
     * @param result
     * @param selectPromotionGroup 要尝试匹配的选择的促销组，继续向其子项目中绑定商品
     * @param availableBasketItems
     * @return
     */
        private bool tryMatchPromotionGroupDiscount(DiscountContext context, DiscountResult result, SelectPromotion selectPromotionGroup
            , IList<BasketItem> availableBasketItems)
        {
            // Walks the sub-items in their list order, which sortPromotions set, and collects
            // every sub-item that matches into SubItems until the group's quantity cap or the
            // coupon money cap is reached.
            var promotionGroup = (PromotionProductDiscountGroup)selectPromotionGroup.Promotion;
            var anyMatched = false;

            foreach (var promotionProductDiscount in promotionGroup.PromotionProductDiscounts)
            {
                var basketItems = this.getPromotionAvailableBasketItems(context, promotionProductDiscount,availableBasketItems);
                // Only the group's own usage is counted here (no sub-item yet), so a sub-item is
                // skipped when every one of its items is fully claimed by earlier sub-items of
                // this round.
                if (!this.hasAvailableBasketItem(selectPromotionGroup, null, basketItems))
                {
                    continue;
                }

                var selectPromotion = new SelectPromotion(promotionProductDiscount,  1);
                // The new sub-item is added to SubItems only after it matched, so while it is
                // being matched its usage is counted through the selectPromotion argument and not
                // a second time through the group.
                bool subItemMatched = tryMatchPromotionDiscount(context, result, selectPromotionGroup, selectPromotion, basketItems);
                if (subItemMatched)
                {
                    selectPromotionGroup.SubItems.Add(selectPromotion);

                    anyMatched = true;

                    if (this.hasOverMaxQuantity(selectPromotionGroup, null))
                    {
                        break;
                    }

                    // 不判断优惠券的数量限制，因为要考虑多优惠券叠加的情况
                    if (this.hasOverMaxDiscountMoney(result, selectPromotionGroup, null))
                    {
                        break;
                    }
                }
            }

            return anyMatched;
        }

        /// <summary>
        /// True when the discount money reaches the coupon's usage limit: money already used by
        /// this promotion in the result, plus the group's selected money, plus the sub-item's when
        /// given. Example: limit 50, used 30, group 15, sub-item 5 gives 50, and since reaching the
        /// limit counts, it returns true. Without a usage limit it returns false.
        /// </summary>
        private bool hasOverMaxDiscountMoney(DiscountResult result, SelectPromotion selectPromotionGroup, SelectPromotion selectPromotion)
        {
            var promotionGroup = (PromotionProductDiscountGroup)selectPromotionGroup.Promotion;
            var promotionCoupon = promotionGroup.PromotionCoupon;
            if (!promotionCoupon.isOpenUsageLimitAmount())
            {
                return false;
            }

            decimal? remainMoney = result.getUsedPromotionDiscountMoney(promotionGroup) + selectPromotionGroup.getTotalDiscountMoney();
            if (selectPromotion != null)
            {
                remainMoney += selectPromotion.getTotalDiscountMoney();
            }

            // If the sum comes out null, decimal.CompareTo of a null object is positive, so the
            // method returns false.
            return promotionCoupon.UsageLimitAmount.Value.CompareTo(remainMoney) <= 0;
        }

        /// <summary>
        /// True when the selected quantity reaches MaxDiscountableQuantity; for example a cap of 3
        /// with 2 units on the group and 1 on the sub-item returns true. A null cap means no
        /// quantity limit and returns false.
        /// </summary>
        private bool hasOverMaxQuantity(SelectPromotion selectPromotionGroup, SelectPromotion selectPromotion)
        {
            var promotionGroup = (PromotionProductDiscountGroup)selectPromotionGroup.Promotion;
            decimal? useQuantity;
            if (promotionGroup.MaxDiscountableQuantity == null)
            {
                return false;
            }

            useQuantity = selectPromotionGroup.getTotalUseQuantity();
            if (selectPromotion != null)
            {
                useQuantity += selectPromotion.getTotalUseQuantity();
            }

            return promotionGroup.MaxDiscountableQuantity.Value.CompareTo(useQuantity) <= 0;
        }

        /// <summary>
        /// Returns true at the first item with a positive remaining quantity; an empty list or only
        /// fully claimed items give false, and a null remaining quantity is not counted as
        /// available.
        /// </summary>
        private bool hasAvailableBasketItem(SelectPromotion selectPromotionGroup, SelectPromotion selectPromotion
            , IList<BasketItem> availableBasketItems)
        {
            foreach (var basketItem in availableBasketItems)
            {
                var availableQuantity = this.getAvailableQuantity(selectPromotionGroup, selectPromotion, basketItem);
                if (((decimal)0).CompareTo(availableQuantity) < 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Remaining quantity is the item's quantity minus what the group and, if given, the
        /// sub-item have already claimed; for example 5 minus 2 minus 1 leaves 2. A null in any
        /// term gives null.
        /// </summary>
        private decimal? getAvailableQuantity(SelectPromotion selectPromotionGroup, SelectPromotion selectPromotion,
            BasketItem basketItem)
        {
            decimal? availableQuantity;
            availableQuantity = basketItem.Quantity - selectPromotionGroup.getUseQuantity(basketItem);
            if (selectPromotion != null)
            {
                availableQuantity = availableQuantity - selectPromotion.getUseQuantity(basketItem);
            }

            return availableQuantity;
        }

        /**
     * 
     * @param context
     * @param result
     * @param selectPromotion 要匹配的促销商品项
     * @param basketItems 可用的购物车项目
     * @return
     */
        private bool tryMatchPromotionDiscount(DiscountContext context, DiscountResult result
            , SelectPromotion selectPromotionGroup, SelectPromotion selectPromotion
            , IList<BasketItem> basketItems)
        {
            // For each candidate item it takes the remaining quantity, caps it by the group
            // maximum, lets shopping cards reduce it, trims it by the coupon money limit, and
            // commits only if every step accepts; each step may lower UseQuantity before the next
            // one reads it.
            var promotionGroup = selectPromotionGroup.Promotion as PromotionProductDiscountGroup;

            bool matched = false;

            foreach (var basketItem in basketItems)
            {
                // 没有使用数量大于0的可用数量不计算
                decimal? availableQuantity = this.getAvailableQuantity(selectPromotionGroup, selectPromotion, basketItem);
                // Zero, negative or null remaining quantity is skipped.
                if (((decimal)0).CompareTo(availableQuantity) >= 0)
                {
                    continue;
                }

                SelectBasketItem basketItemSelect = new SelectBasketItem(basketItem, availableQuantity);

                if (!this.trySetUseQuantityByMaxQuantity(result, selectPromotionGroup, selectPromotion, basketItemSelect))
                {
                    continue;
                }

                // Cards are collected in a local list and added to the sub-item only after the
                // usage-limit step passes, so a rejected item leaves no card usage behind for
                // later balance checks.
                var selectShoppingCards = new List<SelectShoppingCard>();
                // The card step runs only when the group has a shopping card rule with a positive
                // uid; otherwise the item is matched without cards.
                if (promotionGroup.ShoppingCardRule.Uid > 0) {
                    if (!this.tryHandleShoppingCard(context, result, selectPromotionGroup, selectPromotion,
                        basketItemSelect,selectShoppingCards))
                    {
                        continue;
                    }
                }

                if (!this.handleUsageLimitAmount(result, selectPromotionGroup, selectPromotion, basketItemSelect)) {
                    continue;
                }

                selectPromotion.addSelectBasketItem(basketItemSelect);

                foreach (var selectShoppingCard in selectShoppingCards) {
                    selectPromotion.addSelectShoppingCard(selectShoppingCard);
                }

                matched = true;

                // These checks include the sub-item's own selection, so matching stops as soon as
                // this item reaches either cap and the group loop in
                // tryMatchPromotionGroupDiscount stops on the same condition.
                if (this.hasOverMaxQuantity(selectPromotionGroup,selectPromotion))
                {
                    break;
                }

                if (this.hasOverMaxDiscountMoney(result, selectPromotionGroup, selectPromotion))
                {
                    break;
                }
            }

            return matched;
        }

        /// <summary>
        /// Without a coupon usage limit it returns true and leaves UseQuantity and the selection's
        /// money untouched. With a limit it computes the remaining money, works out the discount
        /// per unit, reduces UseQuantity to the units that remaining money covers, and stores
        /// credential and discount money on the selection.
        /// </summary>
        private bool handleUsageLimitAmount(DiscountResult result, SelectPromotion selectPromotionGroup, SelectPromotion selectPromotion,
            SelectBasketItem basketItemSelect) {
            var promotionGroup = selectPromotionGroup.Promotion as PromotionProductDiscountGroup;
            var promotionCoupon = promotionGroup.PromotionCoupon;
            if (!promotionCoupon.isOpenUsageLimitAmount())
            {
                return true;
            }

            // Counts money already granted under this promotion, this round's earlier sub-items
            // and this sub-item's earlier items, so the remaining amount shrinks as the round goes
            // on.
            decimal? usedDiscountMoney = result.getUsedPromotionDiscountMoney(promotionGroup) + selectPromotionGroup.getTotalDiscountMoney() + selectPromotion.getTotalDiscountMoney();

            var availableDiscountMoney = promotionCoupon.UsageLimitAmount - usedDiscountMoney;
            if (availableDiscountMoney <= 0)
            {
                return false;
            }

            var basketItem = basketItemSelect.BasketItem;
            decimal? price;
            decimal? money;
            var promotionProductDiscount = (PromotionProductDiscount)selectPromotion.Promotion;

            // DiscountType null or 1 is the rate branch; for example a unit price of 20 with
            // Discount 80 gives 20 minus 16, a discount of 4 per unit.
            if (promotionProductDiscount.DiscountType == null || promotionProductDiscount.DiscountType == 1) {
                // 按折计算折扣
                var sellPriceAfterDiscount = basketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
                price = sellPriceAfterDiscount;
                // 每件的折扣金额
                money = sellPriceAfterDiscount - NumberUtil.getPriceAfterRound(sellPriceAfterDiscount * promotionProductDiscount.Discount / 100);
            } else {
                var sellPriceBeforeDiscount = basketItem.getSellPriceAfterDiscount();//商品折扣之前的单价
                // Special price is turned into a rate against SellPrice, with 100 when SellPrice
                // is zero; for example SellPrice 50 and DiscountPrice 40 give 80. Items that
                // already carry discount models get this rate on their current price, other items
                // get their price minus DiscountPrice.
                var rate = basketItem.SellPrice.GetValueOrDefault().CompareTo(CommonVariables.Zero)==0 ? 
                    100
                    : NumberUtil.getRateAfterRound(promotionProductDiscount.DiscountPrice / basketItem.SellPrice.GetValueOrDefault() * 100);

                decimal? sellDiscountPrice;
				if (basketItem.hasAnyDiscountModel()) {
                    sellDiscountPrice = sellPriceBeforeDiscount - NumberUtil.getPriceAfterRound(sellPriceBeforeDiscount * rate / 100);
                } else {
                    sellDiscountPrice = sellPriceBeforeDiscount - promotionProductDiscount.DiscountPrice;
                }

                var additionPriceBeforeDiscount = basketItem.getTotalAdditionalPrice(DiscountMode.Enjoy_Promotion, null);
                // Additional price gets the same rate, so with an additional price of 5 and rate
                // 80 it adds 1, and with the 10 from the sell price the per-unit money becomes 11.
                var additionDiscountPrice = additionPriceBeforeDiscount - NumberUtil.getPriceAfterRound(additionPriceBeforeDiscount * rate / 100);

                price = sellPriceBeforeDiscount + additionPriceBeforeDiscount;
                money = sellDiscountPrice + additionDiscountPrice;
            }

            if (money == 0)
            {
                // 折扣金额为0，不能绑定促销
                return false;
            }

            var decimalDigit = NumberUtil.getDecimalDigit(basketItemSelect.UseQuantity);//按照商品数量的小数点位数切分
            // Rounding up keeps a partial unit: with 25 remaining and 11 per unit, 2.27 rounds up
            // to 3 when UseQuantity has no decimals, so the last unit may pass the limit; the
            // apply-time methods later cap the composite money at the remaining amount.
            decimal? newUseQuantity = NumberUtil.ceiling(availableDiscountMoney / money, decimalDigit);//按照商品数量的小数点位数切分

			// A negative ratio, which a negative per-unit money would give, is made positive
			// before being compared with UseQuantity.
			if (newUseQuantity < 0) {
				newUseQuantity = -newUseQuantity;
			}
            // UseQuantity is only lowered here; when the money covers more than UseQuantity, the
            // earlier quantity stays.
            if (newUseQuantity < basketItemSelect.UseQuantity)
            {
                basketItemSelect.UseQuantity = newUseQuantity;
            }


            if (basketItemSelect.UseQuantity <= 0)
            {
                // 最终使用数量为0了，不能绑定促销
                return false;
            }

            // Credential money is the full per-unit price times the final quantity, and discount
            // money is the per-unit discount times that quantity, each rounded as money.
            basketItemSelect.CredentialMoney = NumberUtil.getMoneyAfterRound(price * basketItemSelect.UseQuantity);
            basketItemSelect.DiscountMoney = NumberUtil.getMoneyAfterRound(money * basketItemSelect.UseQuantity);
            return true;
        }

        /// <summary>
        /// Works out the per-unit price the cards must cover, spends matching cards in credential
        /// order until that amount is paid, and lowers UseQuantity to the units the cards cover; it
        /// returns false when no unit is covered. The selected cards are written into
        /// selectShoppingCards for the caller to commit.
        /// </summary>
        private bool tryHandleShoppingCard(DiscountContext context, DiscountResult result, SelectPromotion selectPromotionGroup,
            SelectPromotion selectPromotion, SelectBasketItem basketItemSelect,IList<SelectShoppingCard> selectShoppingCards) {
            // 包含所有明细的价格，包括：商品、附加明细
            decimal? credentialPrice = CommonVariables.Zero;
            var promotionProductDiscount = (PromotionProductDiscount)selectPromotion.Promotion;
            if (promotionProductDiscount.DiscountType == null || promotionProductDiscount.DiscountType==1) {
                // 按折计算折扣
                var sellPriceAfterDiscount = basketItemSelect.BasketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);// 商品的原价
                var sellPriceBeforeDiscount = basketItemSelect.BasketItem.getTotalPrice(DiscountMode.No_Enjoy_Promotion);//剩余可计算的商品金额
                // Rate branch example: a promoted price of 20 at Discount 80 plus 5 of price
                // outside the promotion gives a card price of 21 per unit.
                credentialPrice = NumberUtil.getPriceAfterRound(sellPriceAfterDiscount * promotionProductDiscount.Discount / 100) + sellPriceBeforeDiscount;
            }
            else {
                // Special-price branch: the card covers DiscountPrice, the additional price at the
                // same rate, and any price outside the promotion.
                credentialPrice = credentialPrice + promotionProductDiscount.DiscountPrice;
                var rate = basketItemSelect.BasketItem.SellPrice.GetValueOrDefault().CompareTo(CommonVariables.Zero) == 0 ?
                    100
                    : NumberUtil.getRateAfterRound(promotionProductDiscount.DiscountPrice / basketItemSelect.BasketItem.SellPrice.GetValueOrDefault() * 100);//折扣的百分比

                var additionCredentialPrice = basketItemSelect.BasketItem.getTotalAdditionalPrice(DiscountMode.Enjoy_Promotion, null);
                if (additionCredentialPrice.GetValueOrDefault().CompareTo(CommonVariables.Zero) > 0) {
					credentialPrice = credentialPrice + NumberUtil.getPriceAfterRound(additionCredentialPrice * rate / 100);
                }
                // 加上不参与促销部分的价格
                credentialPrice = credentialPrice + basketItemSelect.BasketItem.getTotalPrice(DiscountMode.No_Enjoy_Promotion);
            }

            // 尚未使用购物卡的数量
            decimal? remainQuantity = basketItemSelect.UseQuantity;

            // 此次要使用的购物卡折扣金额
            decimal? needMoney = NumberUtil.getMoneyAfterRound(credentialPrice * remainQuantity);

            // Only cards whose rule uid equals the group's shopping card rule uid are used, and
            // cards with no remaining balance after this round's earlier selections are skipped.
            var tgSelectPromotionGroup = selectPromotionGroup.Promotion as PromotionProductDiscountGroup;
            //购物卡
            foreach (var shoppingCard in result.DiscountContext.DiscountCredential.ShoppingCards)
            {
                if (tgSelectPromotionGroup.ShoppingCardRule.Uid != shoppingCard.ShoppingCardRuleUid)
                {
                    continue;
                }
                // 可使用的购物卡余额
                var remainBalance = this.getShoppingCardRemainBalance(result, shoppingCard, selectPromotionGroup, selectPromotion);
                if (remainBalance.GetValueOrDefault().CompareTo(CommonVariables.Zero) <= 0)
                {
                    continue;
                }
                decimal? cardUseMoney = needMoney;
                decimal? useUnitQuantity = remainQuantity;
                // With DisableMergeAndSplit 0, a card pays for the whole units its balance covers.
                // Example: need 63 for 3 units at 21 and a balance of 50 gives 2 units and 42,
                // leaving 1 unit and 21; a second card holding 10 covers 0 units and is skipped.
                if (basketItemSelect.BasketItem.DisableMergeAndSplit == 0)
                {
                    //此项商品允许拆项计算或者不够余额
                    if (remainBalance.GetValueOrDefault().CompareTo(needMoney) < 0)
                    {
                        cardUseMoney = remainBalance;
                    }
                    useUnitQuantity = this.getShoppingCardUseQuantity(cardUseMoney, credentialPrice, remainQuantity);
                    if (useUnitQuantity <= CommonVariables.Zero)
                    {
                        continue;
                    }
                    cardUseMoney = NumberUtil.getMoneyAfterRound(credentialPrice * useUnitQuantity);
                }
                else
                {
                    // Items that may not be split take a card only when its balance covers the
                    // whole remaining amount, and that card then pays for all remaining units.
                    if (remainBalance.GetValueOrDefault().CompareTo(needMoney) < 0)
                    {
                        continue;
                    }
                }

                remainQuantity = remainQuantity - useUnitQuantity;

                selectShoppingCards.Add(new SelectShoppingCard(shoppingCard, cardUseMoney));
                needMoney = needMoney - cardUseMoney;

                if (needMoney.GetValueOrDefault().CompareTo(CommonVariables.Zero) <= 0)
                {
                    break;
                }
            }

            // 计算可使用购物卡的商品数量
            basketItemSelect.UseQuantity = basketItemSelect.UseQuantity - remainQuantity;

            // remainQuantity is what no card covered, so the result is the covered quantity; in
            // the example above UseQuantity goes from 3 to 2 and the method returns true.
            return CommonVariables.Zero.CompareTo(basketItemSelect.UseQuantity) != 0;
        }

        /// <summary>
        /// Picks the largest of the rounded money-to-price ratio plus one step, the ratio itself,
        /// or the ratio minus one step whose rounded cost stays within needMoney, and 0 when none
        /// is positive and fits. A zero price returns 1, so a zero-priced item is covered one unit
        /// per card.
        /// </summary>
        private decimal? getShoppingCardUseQuantity(decimal? needMoney, decimal? needPrice, decimal? needQuantity)
        {
            var price = needPrice.GetValueOrDefault();
            if (price.CompareTo(CommonVariables.Zero) == 0)
            {
                return CommonVariables.One;
            }

            int digit = NumberUtil.getDecimalDigit(needQuantity);
            var quantity = decimal.Round((needMoney / needPrice).GetValueOrDefault(), digit, MidpointRounding.AwayFromZero);
            // The step is one unit at the quantity's decimal places: digit 0 gives 1, digit 1
            // gives 0.1, digit 2 gives 0.01.
            var unit = digit == 0 ? CommonVariables.One : new decimal(1, 0, 0, false, (byte)digit);

            // Example: price 21 and money 50 at digit 0 round to 2; 3 units cost 63, more than 50,
            // so it falls to 2, which costs 42 and is returned.
            if ((quantity + unit).CompareTo(CommonVariables.Zero) > 0 &&
                NumberUtil.getMoneyAfterRound(needPrice * (quantity + unit)).GetValueOrDefault().CompareTo(needMoney) <= 0)
            {
                return quantity + unit;
            }
            else if (quantity.CompareTo(CommonVariables.Zero) > 0 &&
                NumberUtil.getMoneyAfterRound(needPrice * quantity).GetValueOrDefault().CompareTo(needMoney) <= 0)
            {
                return quantity;
            }
            else if ((quantity - unit).CompareTo(CommonVariables.Zero) > 0 &&
                NumberUtil.getMoneyAfterRound(needPrice * (quantity - unit)).GetValueOrDefault().CompareTo(needMoney) <= 0)
            {
                return quantity - unit;
            }
            else
            {
                return CommonVariables.Zero;
            }
        }

        /// <summary>
        /// Remaining balance is the card balance minus unpaid use already in the result, minus this
        /// sub-item's use, minus the use of every sub-item already in the group for this round.
        /// </summary>
        private decimal? getShoppingCardRemainBalance(DiscountResult result,
            ShoppingCard shoppingCard,
            SelectPromotion tgSelectPromotionGroup,
            SelectPromotion tgSelectPromotion)
        {
            // 购物卡的使用金额 加上 促销的子项目中可使用的购物卡金额
            decimal? usedMoney = result.getShoppingCardUnpayUseMoney(shoppingCard) + 
                tgSelectPromotion.getUseMoneyInShoppingCard(shoppingCard);

            foreach (var selectPromotion in tgSelectPromotionGroup.SubItems)
            {
                usedMoney = usedMoney + selectPromotion.getUseMoneyInShoppingCard(shoppingCard);
            }

            return shoppingCard.Balance - usedMoney;
        }

        /***
     * 设置组优惠 最大可优惠数量时，购物车中商品数量可以被使用的数量
     * @param context
     * @param result
     * @param selectPromotionGroup
     * @param selectPromotion
     * @param basketItemSelect
     * @return
     */
        private bool trySetUseQuantityByMaxQuantity(DiscountResult result, SelectPromotion selectPromotionGroup,
            SelectPromotion selectPromotion, SelectBasketItem basketItemSelect)
        {
            // Lowers UseQuantity to what the group maximum still allows after the group and this
            // sub-item; for example a maximum of 5 with 2 and 1 already used leaves 2, so a
            // UseQuantity of 4 becomes 2. Without a maximum the quantity stays.
            var promotionGroup = (PromotionProductDiscountGroup)selectPromotionGroup.Promotion;
            var maxDiscountableQuantity = promotionGroup.MaxDiscountableQuantity;
            if (maxDiscountableQuantity.HasValue)
            {
                decimal? maxAvailableQuantity = promotionGroup.MaxDiscountableQuantity - selectPromotionGroup.getTotalUseQuantity(),
                    availableQuantity;
                availableQuantity = maxAvailableQuantity - selectPromotion.getTotalUseQuantity();
                if (availableQuantity.GetValueOrDefault().CompareTo(basketItemSelect.UseQuantity) < 0)
                {
                    basketItemSelect.UseQuantity = availableQuantity;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a cloned composite group for one round, adds the round's use count and any
        /// expected rule item, records shopping card and privilege card data on the clone, then
        /// adds rate or special-price composites for each selected item of each sub-item.
        /// </summary>
        private void doPromotion(DiscountContext context, DiscountResult result, SelectPromotion selectPromotionGroup, ExpectedMatchingRuleItem expectedItem)
        {
            var promotionGroup = selectPromotionGroup.Promotion as PromotionProductDiscountGroup;
            var discountCompositeGroup = this.initDiscountCompositeGroup(context, promotionGroup, true);
            discountCompositeGroup.addUseCount(selectPromotionGroup.UseCount);

            //将该匹配项放置到订单项
            if (expectedItem != null)
            {
                discountCompositeGroup.addExpectedRuleItem(new ExpectedMatchedRuleItem(expectedItem,
                    selectPromotionGroup.UseCount));
            }

            // tryDoPromotion calls this only after a match, and a match adds at least one
            // sub-item, so the first entry exists; only the first sub-item's first card decides
            // the recorded rule uid.
            var selectPromotion = selectPromotionGroup.SubItems[0];
            if (selectPromotion.SelectShoppingCards.Count > 0) {
                // 记录商品所使用的购物卡规则
                discountCompositeGroup.DiscountModel.PromotionRuleConfiguration.ShoppingCardRule.Uid =
                    selectPromotion.SelectShoppingCards[0].ShoppingCard.ShoppingCardRuleUid;
            }
            
            // 处理之前需先对客户特权卡进行处理
            this.doCustomerPrivilegeCard(context, promotionGroup, discountCompositeGroup);

            foreach (var subItem in selectPromotionGroup.SubItems)
            {
                var promotionProductDiscount = (PromotionProductDiscount)subItem.Promotion;

                foreach (var selectBasketItem in subItem.SelectBasketItems)
                {
                    if (promotionProductDiscount.DiscountType == null || promotionProductDiscount.DiscountType==1) {
                        this.addPromotionDiscountByDiscount(result, promotionProductDiscount, discountCompositeGroup, selectBasketItem.BasketItem);
                    }
                    else {
                        this.addPromotionDiscountBySpecialPrice(result, promotionProductDiscount, discountCompositeGroup, selectBasketItem.BasketItem);
                    }
                }
            }
        }

        /// <summary>
        /// 计算客户特权卡是否需要附加到本促销中
        /// </summary>
        /// <param name="context"></param>
        /// <param name="promotionGroup"></param>
        /// <param name="discountCompositeGroup"></param>
        private void doCustomerPrivilegeCard(DiscountContext context, PromotionProductDiscountGroup promotionGroup,
            DiscountCompositeGroup discountCompositeGroup) {
        
            // Stores on the cloned configuration the id of the first PROMOTION-type privilege card
            // item that targets this promotion rule; rules that are not privilege-card rules, or
            // customers without cards, leave it unset.
            if (!promotionGroup.PromotionRule.isPrivilegeCard()) {
                return;
            }
        
            IList<CustomerPrivilegeCard> customerPrivilegeCards = context.DiscountCredential.CustomerPrivilegeCards;
            if (customerPrivilegeCards.Count <= 0) {
                return;
            }
        
            var promotionRuleUid = promotionGroup.PromotionRule.Uid;
            foreach (var customerPrivilegeCard in customerPrivilegeCards) {
                bool result = false;
                foreach (var item in customerPrivilegeCard.items) {
                    if (item.type != (int)CustomerPrivilegeCardItemType.PROMOTION) {
                        continue;
                    }
                    if (item.targetRuleUid != promotionRuleUid) {
                        continue;
                    }
                    discountCompositeGroup.DiscountModel.PromotionRuleConfiguration.CustomerPrivilegeCardItem.id = item.id;
                    result = true;
                    break;
                }
                if (result) {
                    break;
                }
            }
        }

        /// <summary>
        /// 商品使用的购物卡折扣计算
        /// </summary>
        /// <param name="context"></param>
        /// <param name="result"></param>
        /// <param name="selectPromotionGroup"></param>
        private void doShoppingCard(DiscountContext context, DiscountResult result, SelectPromotion selectPromotionGroup) {
            // Adds a SHOPPING_CARD group only when the first sub-item used cards and the switch is
            // on for the user. Each selected item gets a composite with rate 100 and zero discount
            // that records its promoted price and money as credential; since it runs after
            // doPromotion, it reads the items after those composites were added.
            var selectPromotion = selectPromotionGroup.SubItems[0];
        
            if (selectPromotion.SelectShoppingCards.Count<=0) {
                return;
            }
            if (!DiscountSwitch.shoppingCardUnsuperPromotion(context.UserId)) {
                return;
            }

            var discountModel = new DiscountModel(DiscountModelType.SHOPPING_CARD);

                var discountCompositeGroup = new DiscountCompositeGroup(discountModel);
                discountCompositeGroup.addUseCount(1);

            foreach (var mySelectPromotion in selectPromotionGroup.SubItems) {
                var promotionProductDiscount = (PromotionProductDiscount)mySelectPromotion.Promotion;
                foreach (var basketItemSelect in mySelectPromotion.SelectBasketItems) {
                    var basketItem = basketItemSelect.BasketItem;

                    var salePrice = basketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
                    var saleMoney = basketItem.getTotalMoney(DiscountMode.Enjoy_Promotion);

                    var discountComposite = new DiscountComposite(discountCompositeGroup, basketItem);
                    discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                    discountComposite.CalculateType = CalculateType.Discount;
                    discountComposite.DiscountType = DiscountType.NONE;
                    discountComposite.Quantity = basketItem.Quantity;
                    discountComposite.Discount = 100;
                    discountComposite.DiscountPrice = CommonVariables.Zero;
                    discountComposite.DiscountMoney = CommonVariables.Zero;
                    discountComposite.CredentialPrice = salePrice;
                    discountComposite.CredentialMoney = saleMoney;

                    basketItem.addDiscountComposite(discountComposite);
                }
            }
            
        }

        /// <summary>
        /// The addition composite reuses the sell composite's rate, both are capped together by the
        /// coupon limit before being attached, and the card record comes last so it reads the item
        /// with the promotion composites in place.
        /// </summary>
        private void addPromotionDiscountBySpecialPrice(DiscountResult result, PromotionProductDiscount promotion,
            DiscountCompositeGroup discountCompositeGroup, BasketItem tgBasketItem) {
        
            DiscountComposite sellDiscountComposite = this.getSellDiscountBySpecialPrice(promotion,
                    discountCompositeGroup,
                    tgBasketItem);

            DiscountComposite additionDiscountComposite = this.getAdditionDiscountBySpecialPrice(discountCompositeGroup,
                    tgBasketItem, sellDiscountComposite.Discount);

            this.handleUsageLimitAmountBySpecialPrice(result, sellDiscountComposite, additionDiscountComposite,tgBasketItem);

            tgBasketItem.addDiscountComposite(sellDiscountComposite);
            if (additionDiscountComposite != null)
            {
                tgBasketItem.addDiscountComposite(additionDiscountComposite);
            }
            //判断是否需要加上购物卡的购物记录
            this.addShoppingCardDiscount(discountCompositeGroup, tgBasketItem);

        }

        /// <summary>
        /// With a coupon usage limit both composites switch to money calculation, and if their
        /// combined discount would reach the remaining limit it is shared out in proportion.
        /// Example: remaining 6, sell discount 10 and addition discount 2 give sell 5 and addition
        /// 1; only money, unit price and rate change, quantity does not.
        /// </summary>
        private void handleUsageLimitAmountBySpecialPrice(DiscountResult result
            , DiscountComposite sellDiscountComposite, DiscountComposite additionDiscountComposite
            , BasketItem tgBasketItem) {
        	var promotionGroup = sellDiscountComposite.DiscountCompositeGroup.DiscountModel.PromotionRuleConfiguration as PromotionProductDiscountGroup;

            var promotionCoupon = promotionGroup.PromotionCoupon;
            if (!promotionCoupon.isOpenUsageLimitAmount()) {
                return;
            }
            sellDiscountComposite.CalculateType = CalculateType.Money;
            if (additionDiscountComposite != null)
            {
                additionDiscountComposite.CalculateType = CalculateType.Money;
            }

            var usedmoney = sellDiscountComposite.DiscountMoney +
                    (additionDiscountComposite==null ? 0 : additionDiscountComposite.DiscountMoney);
            // Only money already in the result counts here, not the current selection, since the
            // selection has already been turned into this item.
            var ruleUsedMoney = result.getUsedPromotionDiscountMoney(promotionGroup);
            var remainUsedMoney = promotionCoupon.UsageLimitAmount - ruleUsedMoney;

            if (remainUsedMoney > usedmoney) {
                return;
            }

            // 直接修改使用数量至剩余的数量，导致使用SelectPromotion计算折扣时遇到问题，不再修改使用数量

            //calculate the money discount
            var sellDiscount = remainUsedMoney *
                                              sellDiscountComposite.DiscountMoney /
                                              usedmoney;
            // Sell share is the remaining money times the sell part of the total discount, rounded
            // as money; for example a sell credential of 100 with a 5 share leaves 95, which over
            // quantity 2 is 47.5 per unit.
            sellDiscount = NumberUtil.getMoneyAfterRound(sellDiscount);
            var sellCredentialMoney = sellDiscountComposite.CredentialMoney - sellDiscount;

            //calculate the credential price
            var sellCredentialPrice = sellCredentialMoney / sellDiscountComposite.Quantity;
            sellCredentialPrice = NumberUtil.getPriceAfterRound(sellCredentialPrice);

            //set the sell discount
            sellDiscountComposite.DiscountMoney = sellDiscount;
            sellDiscountComposite.DiscountPrice = sellDiscountComposite.CredentialPrice - sellCredentialPrice;
            // The rate is the credential money left after the discount as a percentage of the
            // credential money; 95 of 100 gives 95.
            sellDiscountComposite.Discount = NumberUtil.getRateAfterRound(sellCredentialMoney / sellDiscountComposite.CredentialMoney * 100);

            if (additionDiscountComposite != null) {
                // Addition takes whatever the sell share left, so the two parts add up to the
                // remaining money exactly despite rounding on the sell part.
                var additionDiscount = remainUsedMoney - sellDiscount;
                var additionCredentialMoney = additionDiscountComposite.CredentialMoney - additionDiscount;

                //calculate the additional credential price
                var additionCredentialPrice = additionCredentialMoney /
                                                        sellDiscountComposite.Quantity;
                additionCredentialPrice = NumberUtil.getPriceAfterRound(additionCredentialPrice);

                //set the additional discount
                additionDiscountComposite.DiscountMoney = additionDiscount;
                additionDiscountComposite.DiscountPrice = additionDiscountComposite.CredentialPrice - additionCredentialPrice;
                additionDiscountComposite.Discount = NumberUtil.getRateAfterRound(additionCredentialMoney / additionDiscountComposite.CredentialMoney * 100);
            }
        }

        /// <summary>
        /// Rate is DiscountPrice over SellPrice times 100, or 100 when SellPrice is zero. An item
        /// that already carries discount models is priced at its current price times the rate, for
        /// example 45 at rate 80 gives 36; otherwise the unit price becomes DiscountPrice itself.
        /// </summary>
        private DiscountComposite getSellDiscountBySpecialPrice(PromotionProductDiscount promotion, DiscountCompositeGroup discountCompositeGroup, BasketItem tgBasketItem) {
            var sellPriceBeforeDiscount = tgBasketItem.getSellPriceAfterDiscount();//计算之前的价格。
            var sellMoneyBeforeDiscount = tgBasketItem.getSellMoneyAfterDiscount();//计算之前的金额。
            
            decimal? discount;
            var total = tgBasketItem.SellPrice;
            if (total.GetValueOrDefault().CompareTo(CommonVariables.Zero) != 0)
            {
                discount = NumberUtil.getRateAfterRound(promotion.DiscountPrice / total.GetValueOrDefault() * 100);
            }
            else
            {
                discount = 100;
            }
            decimal? credentialPrice;
            if (tgBasketItem.hasAnyDiscountModel())
            {
                credentialPrice = NumberUtil.getPriceAfterRound(sellPriceBeforeDiscount * discount / 100);
            }
            else
            {
                credentialPrice = promotion.DiscountPrice;
            }

            decimal? credentialMoney = NumberUtil.getMoneyAfterRound(credentialPrice * tgBasketItem.Quantity);

            var sellDiscountComposite = new DiscountComposite(discountCompositeGroup, tgBasketItem);
            sellDiscountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
            sellDiscountComposite.SubjectType = SubjectType.Goods;
            sellDiscountComposite.CalculateType = CalculateType.Price;
            sellDiscountComposite.DiscountType = DiscountType.PROMOTION_PRODUCT_DISCOUNT;
            sellDiscountComposite.Quantity = tgBasketItem.Quantity;
            sellDiscountComposite.Discount = discount;
            sellDiscountComposite.DiscountPrice = sellPriceBeforeDiscount - credentialPrice;
            // Discount money is the money before this discount minus the new unit price times
            // quantity, rounded; for example 100 minus 2 times 40 gives 20.
            sellDiscountComposite.DiscountMoney = sellMoneyBeforeDiscount - credentialMoney;
            sellDiscountComposite.CredentialPrice = sellPriceBeforeDiscount;
            sellDiscountComposite.CredentialMoney = sellMoneyBeforeDiscount;

            return sellDiscountComposite;
        }

        /// <summary>
        /// Returns null when the item's additional money under the promotion is zero, so callers
        /// check for null before using it.
        /// </summary>
        private DiscountComposite getAdditionDiscountBySpecialPrice(DiscountCompositeGroup discountCompositeGroup,
            BasketItem tgBasketItem, decimal? discount) {
            var additionPriceBeforeDiscount = tgBasketItem.getTotalAdditionalMoney(DiscountMode.Enjoy_Promotion, null);
            if (additionPriceBeforeDiscount.GetValueOrDefault().CompareTo(CommonVariables.Zero) == 0) {
                return null;
            }

            var additionPrice = tgBasketItem.getTotalAdditionalPrice(DiscountMode.Enjoy_Promotion, null);//计价
            var dicountPrice = NumberUtil.getPriceAfterRound(additionPrice*discount/100);

            var additionDiscountComposite = new DiscountComposite(discountCompositeGroup, tgBasketItem);
            additionDiscountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
            additionDiscountComposite.SubjectType = SubjectType.Additional;
            additionDiscountComposite.CalculateType = CalculateType.Price;
            additionDiscountComposite.DiscountType = DiscountType.PROMOTION_PRODUCT_DISCOUNT;
            additionDiscountComposite.Quantity = tgBasketItem.Quantity;
            additionDiscountComposite.Discount = discount;
            additionDiscountComposite.DiscountPrice = additionPrice - dicountPrice;
            // Example: additional price 5 at rate 80 gives 4 per unit; with quantity 2 and
            // additional money 10 the discount money is 10 minus 8, which is 2.
            additionDiscountComposite.DiscountMoney = additionPriceBeforeDiscount - NumberUtil.getMoneyAfterRound(dicountPrice * additionDiscountComposite.Quantity);
            additionDiscountComposite.CredentialPrice = additionPrice;
            additionDiscountComposite.CredentialMoney = additionPriceBeforeDiscount;

            return additionDiscountComposite;
        }

        /// <summary>
        /// The coupon cap is applied before the composite is attached, and the card record is added
        /// afterwards.
        /// </summary>
        private void addPromotionDiscountByDiscount(DiscountResult result, PromotionProductDiscount promotion, DiscountCompositeGroup discountCompositeGroup, BasketItem tgBasketItem) {
        	var discountComposite = this.getDiscountByDiscount(discountCompositeGroup, promotion, tgBasketItem);

            this.handleUsageLimitAmountByDiscount(result, discountComposite, tgBasketItem);

            tgBasketItem.addDiscountComposite(discountComposite);
            
            //判断是否需要加上购物卡的购物记录
            this.addShoppingCardDiscount(discountCompositeGroup, tgBasketItem);
        }

        /// <summary>
        /// With a coupon usage limit the composite switches to money calculation; when the
        /// remaining limit does not exceed its discount money, the discount is cut to the remaining
        /// amount and unit price and rate are worked out again.
        /// </summary>
        private void handleUsageLimitAmountByDiscount(DiscountResult result, DiscountComposite discountComposite
            , BasketItem tgBasketItem) {
        	var promotionGroup = discountComposite.DiscountCompositeGroup.DiscountModel.PromotionRuleConfiguration as PromotionProductDiscountGroup;
            var promotionCoupon = promotionGroup.PromotionCoupon;
            if (!promotionCoupon.isOpenUsageLimitAmount()) {
                return;
            }

            discountComposite.CalculateType = CalculateType.Money;

            var usedMoney = result.getUsedPromotionDiscountMoney(promotionGroup);
            var availableDiscountMoney = promotionCoupon.UsageLimitAmount - usedMoney;

            if (availableDiscountMoney > discountComposite.DiscountMoney) {
                // 数量不变更
                return;
            }

            // 直接修改使用数量至剩余的数量，导致使用SelectPromotion计算折扣时遇到问题，不再修改使用数量

            //calculate the money discount
            var discountComposite_creditMoney = discountComposite.CredentialMoney - availableDiscountMoney;

            //calculate the credential price
            var discountComposite_creditPrice =
                    discountComposite_creditMoney / discountComposite.Quantity;
            discountComposite_creditPrice = NumberUtil.getPriceAfterRound(discountComposite_creditPrice);

            //set the sell discount
            discountComposite.DiscountMoney = availableDiscountMoney;
            discountComposite.DiscountPrice = discountComposite.CredentialPrice - discountComposite_creditPrice;
            discountComposite.Discount = NumberUtil.getRateAfterRound(discountComposite_creditMoney / discountComposite.CredentialMoney * 100);
            
        }

        /// <summary>
        /// Unit price after the rate is rounded first and money is computed from it; for example
        /// price 20 at Discount 80 with quantity 3 and money 60 gives 16 and 48, so the discounts
        /// are 4 per unit and 12 in money.
        /// </summary>
        private DiscountComposite getDiscountByDiscount(DiscountCompositeGroup discountCompositeGroup, PromotionProductDiscount promotion, BasketItem tgBasketItem)
        {
            var credentialPrice = tgBasketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
            var credentialMoney = tgBasketItem.getTotalMoney(DiscountMode.Enjoy_Promotion);

            var discountPrice = NumberUtil.getPriceAfterRound(credentialPrice * promotion.Discount / 100);
            var discountMoney = NumberUtil.getMoneyAfterRound(discountPrice * tgBasketItem.Quantity);
            
            var discountComposite = new DiscountComposite(discountCompositeGroup, tgBasketItem);
            discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
            discountComposite.CalculateType = CalculateType.Discount;
            discountComposite.DiscountType = DiscountType.PROMOTION_PRODUCT_DISCOUNT;
            discountComposite.Quantity = tgBasketItem.Quantity;
            discountComposite.Discount = promotion.Discount;
            discountComposite.DiscountPrice = credentialPrice - discountPrice;
            discountComposite.DiscountMoney = credentialMoney - discountMoney;

            discountComposite.CredentialPrice = credentialPrice;
            discountComposite.CredentialMoney = credentialMoney;

            return discountComposite;
        }

        /// <summary>
        /// When the configuration opens a shopping card, the part of the item outside the promotion
        /// gets a rate-100, zero-discount composite in No_Enjoy_Promotion mode that records its
        /// price and money; items with zero such money get nothing.
        /// </summary>
        private void addShoppingCardDiscount(DiscountCompositeGroup discountCompositeGroup, BasketItem tgBasketItem) {
            if (!discountCompositeGroup.DiscountModel.PromotionRuleConfiguration.isOpenShoppingCard()) {
                return;
            }
            var credentialMoney = tgBasketItem.getTotalMoney(
                DiscountMode.No_Enjoy_Promotion);
            if (credentialMoney.GetValueOrDefault().CompareTo(CommonVariables.Zero) == 0) {
                return;
            }

            var credentialPrice = tgBasketItem.getTotalPrice(
                DiscountMode.No_Enjoy_Promotion);

            var discountComposite = new DiscountComposite(discountCompositeGroup, tgBasketItem);
            discountComposite.DiscountMode = DiscountMode.No_Enjoy_Promotion;
            discountComposite.CalculateType = CalculateType.Discount;
            discountComposite.DiscountType = DiscountType.NONE;
            discountComposite.Quantity = tgBasketItem.Quantity;
            discountComposite.Discount = 100;
            discountComposite.DiscountPrice = CommonVariables.Zero;
            discountComposite.DiscountMoney = CommonVariables.Zero;
            discountComposite.CredentialPrice = credentialPrice;
            discountComposite.CredentialMoney = credentialMoney;

            tgBasketItem.addDiscountComposite(discountComposite);
        }

        public override void sortPromotions( DiscountContext context, List<PromotionRuleConfiguration> items) {
            if (!(items.Count > 0)) {
                return;
            }

            // The reference prices are computed once and shared by both sorts below.
            var discountDict = this.initDiscountPrice<PromotionRuleConfiguration>(context, items);

            // 为了优化子项目促销项目的计算顺序，降低阶段优先级，避免因为消耗资源而导致的计算不全问题。
            foreach (var item in items) {
                var promotionGroup = item as PromotionProductDiscountGroup;
                // Sub-items are sorted before the groups, because the group comparator weighs each
                // group by its first sub-item after this sort.
                promotionGroup.PromotionProductDiscounts.Sort(new PromotionProductDiscountComparator(context, promotionGroup, discountDict));
                
            }
            
            items.Sort(new PromotionProductDiscountGroupComparator(context, items,discountDict));
            
    }

        /// <summary>
        /// Initializes the discount price.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="context">Context.</param>
        /// <param name="promotionRuleConfigurations">Promotion rule configurations.</param>
        private IDictionary<PromotionProductDiscount, decimal> initDiscountPrice<T>(DiscountContext context,
            IList<T> promotionRuleConfigurations) {
            // Each sub-item's reference price is the total original price of its first matching
            // item, in the order SortCalculator gives for the group's direction; sub-items with no
            // matching item get decimal.MaxValue so they sort last in ascending order.
            IDictionary<PromotionProductDiscount, decimal> discountDict = new Dictionary<PromotionProductDiscount, decimal>();
            foreach (var item in promotionRuleConfigurations) {
                var promotionGroup = item as PromotionProductDiscountGroup;

                IList<BasketItem> integrationBasketItems = context.Basket.BasketItems;//所有购物车内部项目
                integrationBasketItems = this.getPromotionGroupAvailableBasketItems(context, promotionGroup,
                            integrationBasketItems);
                // The list being sorted comes from getPromotionGroupAvailableBasketItems, which
                // copies the basket list first, so sorting here does not reorder the basket
                // itself.
                context.HandlerContext.SortCalculator.sort(integrationBasketItems,  promotionGroup.DiscountHighPriceProductFirst.GetValueOrDefault() < 1 ? BasketItemSortType.ASC : BasketItemSortType.DESC);

                foreach (var promotionProductDiscount in promotionGroup.PromotionProductDiscounts) {
                    IList<BasketItem> basketItems = this.getPromotionAvailableBasketItems(context,
                            promotionProductDiscount, integrationBasketItems);//该促销项目可以使用的购物车项目
                    if (basketItems==null || basketItems.Count == 0)
                    {
                        discountDict[promotionProductDiscount] = decimal.MaxValue;
                    }
                    else
                    {
                        discountDict[promotionProductDiscount] = basketItems[0].getTotalOriginalPrice(DiscountMode.Enjoy_Promotion).Value;
                    }
                }
            }

            return discountDict;
        }

        public override void filterPromotionsWithBasket(DiscountContext context, List<PromotionRuleConfiguration> items) {
            // Walking from the end keeps RemoveAt and in-place replacement from shifting entries
            // still to be visited.
            for (var i = items.Count - 1; i >= 0; i--) {
                var promotionGroup = (PromotionProductDiscountGroup)items[i];

                IList<BasketItem> integrationBasketItems = context.Basket.BasketItems;//所有购物车内部项目
                integrationBasketItems = this.getPromotionGroupAvailableBasketItems(context, promotionGroup,
                            integrationBasketItems);

                // A group is dropped with a BasketItem reason when no basket item passes its
                // shopping card filter.
                if (integrationBasketItems.Count <= 0)
                {
                    // 购物车内没有商品能参与该促销，直接剔除该促销
                    context.HandlerContext.addPromotionReason(new PromotionReason(promotionGroup, PromotionReasonType.BasketItem));
                    items.RemoveAt(i);
                    continue;
                }

                var availablePromotionProductDiscounts = new List<PromotionProductDiscount>();
                foreach (var promotionProductDiscount in promotionGroup.PromotionProductDiscounts) {
                    IList<BasketItem> basketItems = this.getPromotionAvailableBasketItems(context,
                            promotionProductDiscount, integrationBasketItems);//该促销项目可以使用的购物车项目

                    if (basketItems.Count > 0) {
                        availablePromotionProductDiscounts.Add(promotionProductDiscount);
                    }
                }
                if (availablePromotionProductDiscounts.Count > 0) {
                    // 有至少一个促销子项目有可用商品
                    var newPromotionGroup = promotionGroup.Clone<PromotionProductDiscountGroup>();
                    newPromotionGroup.PromotionProductDiscounts = availablePromotionProductDiscounts;

                    // The group is replaced by a clone holding only the sub-items that have
                    // matching items, so the original configuration keeps its full sub-item list;
                    // when none remain, the group is dropped with a reason.
                    items[i] = newPromotionGroup;
                } else {
                    // 促销无可使用商品
                    context.HandlerContext.addPromotionReason(new PromotionReason(promotionGroup, PromotionReasonType.BasketItem));
                    items.RemoveAt(i);
                }
            }
        }

        override public IList<BasketItem> filterBasketItems(DiscountContext context, PromotionRuleConfiguration promotion
            , IList<BasketItem> basketItems, ExpectedMatchingRuleItem expectedItem)
        {
            var promotionGroup = (PromotionProductDiscountGroup)promotion;
            // The group built here is used only to ask RuleFilter which items may take this model
            // combination, so no clone is needed.
            var discountCompositeGroup = this.initDiscountCompositeGroup(context, promotionGroup);

            basketItems = context.HandlerContext.RuleFilter.basketItemsEnjoyDiscountModel(basketItems,
                        discountCompositeGroup);
            basketItems = this.getPromotionGroupAvailableBasketItems(context, promotionGroup,
                        basketItems);
            if (basketItems.Count > 0)
            {
                var productUids = new List<long>();
                foreach (var promotionProductDiscount in promotionGroup.PromotionProductDiscounts) {
                    productUids.AddRange(this.getPromotionAvailableBasketItems(context, promotionProductDiscount, basketItems).Select(i => i.ProductUid).ToList());
                }

                // Items are kept by ProductUid, so every line whose product matched any sub-item
                // stays, including those with the same product uid as a matched line.
                basketItems = basketItems.Where(it => productUids.Contains(it.ProductUid)).ToList();
            }
            return basketItems;
        }

        override public bool isInScope(DiscountContext context, 
            PromotionRuleConfiguration promotion, BasketItem basketItem)
        {
            var promotionGroup = (PromotionProductDiscountGroup)promotion;

            // Checks a single item against the group's card filter and then against each sub-item,
            // returning true at the first sub-item that accepts it.
            IList<BasketItem> basketItems = new List<BasketItem> { basketItem };
            basketItems = this.getPromotionGroupAvailableBasketItems(context, promotionGroup,
                        basketItems);
            if (basketItems.Count <= 0)
            {
                return false;
            }
            
            foreach (var promotionProductDiscount in promotionGroup.PromotionProductDiscounts)
            {
                var subItemBasketItems = this.getPromotionAvailableBasketItems(context,
                    promotionProductDiscount, basketItems);
                if (subItemBasketItems.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        private IList<BasketItem> getPromotionGroupAvailableBasketItems(DiscountContext context,
            PromotionProductDiscountGroup promotion,  IList<BasketItem> basketItems) 
        {
                // Working on a copy keeps the caller's list, including the basket's own list,
                // unchanged when it is filtered or sorted later.
                basketItems = new List<BasketItem>(basketItems);

                // 计算购物卡折扣
                if (promotion.isOpenShoppingCard())
                {
                    ShoppingCard shoppingCard = null;
                    // Only the first credential card with the group's rule uid is used for
                    // filtering; when the customer holds no such card the items pass unfiltered.
                    foreach (var candidateCard in context.DiscountCredential.ShoppingCards)
                    {
                        if (candidateCard.ShoppingCardRuleUid == promotion.ShoppingCardRule.Uid)
                        {
                            shoppingCard = candidateCard;
                            break;
                        }
                    }

                    if (shoppingCard != null)
                    {
                        basketItems = BasketItemUtil.filterByShoppingCard(basketItems, shoppingCard);
                    }
                }
            return basketItems;
        }

        private IList<BasketItem> getPromotionAvailableBasketItems(DiscountContext context,
            PromotionProductDiscount promotion, IList<BasketItem> basketItems) {
            basketItems = new List<BasketItem>(basketItems);
            // A positive ProductUid selects by product; otherwise a selection rule uid selects by
            // that rule, and with neither the sub-item accepts every item given.
            if (promotion.ProductUid > 0) {
                basketItems = BasketItemUtil.getItemsByProductUid(basketItems, promotion.ProductUid);
            }
            else if (promotion.PromotionProductSelectionRuleUid.HasValue)
            {
                // The selection rule is fetched from the data provider on each call, and this
                // method runs for every sub-item in filtering, sorting and matching.
                var productSelectionRule =
                    DataProviderManager.DataProvider.getPromotionProductSelectionRule(
                        promotion.PromotionProductSelectionRuleUid, context.UserId);
                basketItems = PromotionProductSelectionFilter.filter(basketItems, productSelectionRule);
            }
            return basketItems;
        }


        /// <summary>
        /// Orders groups by ascending reference price of their first sub-item, whatever the group's
        /// price direction, with ties kept in the list's original order.
        /// </summary>
        class PromotionProductDiscountGroupComparator : IComparer<PromotionRuleConfiguration> {
            /// <summary>
            /// Reference prices from initDiscountPrice, looked up by sub-item.
            /// </summary>
            private IDictionary<PromotionProductDiscount, decimal> discountDict;
            /// <summary>
            /// Each group's index in the list before sorting, used as the tie-breaker.
            /// </summary>
            private Dictionary<PromotionRuleConfiguration, int> itemDict;

            public PromotionProductDiscountGroupComparator(DiscountContext context, List<PromotionRuleConfiguration> items, IDictionary<PromotionProductDiscount, decimal> discountDict)
            {
                this.discountDict = discountDict;
                itemDict = new Dictionary<PromotionRuleConfiguration, int>(items.Count);
                for (var i = 0; i < items.Count; i++)
                {
                    itemDict[items[i]] = i;
                }
            }

            public int Compare(PromotionRuleConfiguration l, PromotionRuleConfiguration r) {
                var leftWeight = this.getWeight(l);
                var rightWeight = this.getWeight(r);
                var result = leftWeight.CompareTo(rightWeight);
                if (result == 0)
                {
                    // List.Sort is not stable, so ties fall back to the original index to keep
                    // equal-weight groups in their configured order.
                    result = itemDict[l] - itemDict[r];
                }

                return result;
            }

            protected decimal getWeight(PromotionRuleConfiguration promotionRuleConfiguration) {
                var promotionGroup = (PromotionProductDiscountGroup)promotionRuleConfiguration;
                // A group without sub-items weighs decimal.MaxValue and sorts last.
                if (promotionGroup.PromotionProductDiscounts.Count <= 0) {
                    return decimal.MaxValue;
                }
                var promotionProductDiscount = promotionGroup.PromotionProductDiscounts[0];

                return discountDict[promotionProductDiscount];
            }
        }

        /// <summary>
        /// Orders a group's sub-items by reference price, breaking ties by Discount, and reverses
        /// both when the group puts higher-priced products first; the original index breaks any
        /// remaining tie.
        /// </summary>
        class PromotionProductDiscountComparator : IComparer<PromotionProductDiscount> {

            /// <summary>
            /// Copied from the group; null counts as 0, and 1 or more reverses the order.
            /// </summary>
            private int discountHighPriceProductFirst;
            /// <summary>
            /// Each sub-item's index in the group before sorting.
            /// </summary>
            private Dictionary<PromotionProductDiscount, int> promotionDict;

            /// <summary>
            /// Shared reference prices from initDiscountPrice.
            /// </summary>
            private IDictionary<PromotionProductDiscount, decimal> discountDict;

            public PromotionProductDiscountComparator(DiscountContext context,PromotionProductDiscountGroup group, IDictionary<PromotionProductDiscount, decimal> discountDict) {
                this.discountHighPriceProductFirst = group.DiscountHighPriceProductFirst.GetValueOrDefault();
                var promotions = group.PromotionProductDiscounts;
                this.promotionDict = new Dictionary<PromotionProductDiscount, int>(promotions.Count);
                for (var i = 0; i < promotions.Count; i++) {
                    promotionDict[promotions[i]] = i;
                }

                this.discountDict = discountDict;
            }

            public int Compare(PromotionProductDiscount l, PromotionProductDiscount r) {
                var leftProductDiscountPrice = discountDict[l];
                var rightProductDiscountPrice = discountDict[r];

                var result = leftProductDiscountPrice.CompareTo(rightProductDiscountPrice);
                if (result == 0)
                {
                    // On equal prices the larger Discount value comes first; for example 90 sorts
                    // before 70.
                    result = r.Discount.CompareTo(l.Discount);
                }
                if (discountHighPriceProductFirst >= 1)
                {
                    // Reversing turns the order into descending price and, on ties, the smaller
                    // Discount value first.
                    result = result * (-1);
                }
                if (result == 0) {
                    // The index tie-break is applied after the reversal, so equal sub-items keep
                    // their configured order in both directions.
                    result = promotionDict[l] - promotionDict[r];
                }

                return result;
            }
        }
    }
}
