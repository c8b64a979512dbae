/*
 * Implements a product redemption promotion. When every redemption product is in the basket and
 * the rest of the spend reaches a required total, those products together cost the promotion's
 * redemption price. filterPromotionsWithBasket and filterBasketItems prune promotions and basket
 * lines first. tryDoPromotion then checks eligibility, records a reason when a check fails and, if
 * the context asks for it, builds a discount group around a cloned promotion. The discount is
 * split first across redemption items, then across the basket lines of each product, and every
 * line in the pretreator's basket items is then bound to the same group with a zero discount.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.util;

namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion.impl
{
    public class PromotionProductRedemptionRule : PromotionDSLRule
    {
        public PromotionProductRedemptionRule()
        {
            // Registration happens in the constructor, so every instance created is added to the
            // shared DiscountRegistrator.
            DiscountRegistrator.Instance.addRule(this);
        }

        public override DiscountModelType getDiscountModelType()
        {
            return DiscountModelType.PROMOTION_PRODUCT_REDEMPTION;
        }

        public override List<PromotionRuleConfiguration> loadPromotions(int? userId, DateTime? date, long? promotionCouponUid)
        {
            IList<PromotionProductRedemption> promotions = DataProviderManager.DataProvider.getPromotionProductRedemptions(userId, date, promotionCouponUid);
            return promotions.Cast<PromotionRuleConfiguration>().ToList();
        }

        public override DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context, PromotionRuleConfiguration promotion, bool clonePromotion = false)
        {
            // With clonePromotion the group gets its own copy of the promotion. filterBasketItems
            // passes false and shares the loaded one, while tryDoPromotion passes true for the
            // group it applies.
            DiscountModel discountModel = new DiscountModel(getDiscountModelType(), clonePromotion ? promotion.Clone<PromotionProductRedemption>() : promotion);

            DiscountCompositeGroup discountCompositeGroup = new DiscountCompositeGroup(discountModel);

            return discountCompositeGroup;
        }

        public override int getStackableTimes(DiscountContext context, DiscountResult result, PromotionRuleConfiguration item, ExpectedMatchingRuleItem expectedItem)
        {
            // A redemption applies once per evaluation; tryDoPromotion likewise records a use
            // count of 1 and an expected match count of 1.
            return 1;
        }

        /// <summary>
        /// 尝试进行商品换购的计算
        /// </summary>
        /// <param name="pretreatorContext">预处理上下文</param>
        /// <returns></returns>
        public override bool tryDoPromotion(DiscountPretreatorContext pretreatorContext)
        {
            DiscountContext context = pretreatorContext.DiscountContext;
            DiscountResult result = pretreatorContext.DiscountResult;
            PromotionProductRedemption promotion = pretreatorContext.PromotionRule as PromotionProductRedemption;
            IList<BasketItem> basketItems = pretreatorContext.BasketItems;
            ExpectedMatchingRuleItem expectedRuleItem = pretreatorContext.ExpectedRuleItem;

            // 换购的商品列表
            IList<RedemptionBasketItem> redemptionBasketItems = promotion.RedemptionItems;
            decimal? redemptionBasketItemTotalAmount = 0m;  //换购商品的总价金额

            // 判断换购的商品是否存在
            bool isHas = true;
            // Stops at the first redemption product missing from the basket and leaves the running
            // total partial. That total then only feeds the amount check, which no longer decides
            // anything because isHas is false.
            foreach (RedemptionBasketItem redemptionBasketItem in redemptionBasketItems)
            {
                bool isInExist = isInBasketItems(basketItems, redemptionBasketItem);
                if (!isInExist)
                {
                    isHas = false;
                    break;
                }
                // The SellPrice of the promotion's own redemption item, not a clone, is set from
                // the first basket line of that product. These prices feed both the total here and
                // the proportional split in addBasketItemRedemptionDiscounts.
                redemptionBasketItem.SellPrice = basketItems.First(b => b.ProductUid == redemptionBasketItem.ProductUid).SellPrice;
                // Each line is rounded before it is summed: 2 units at 10.00 add 20.00. The total
                // therefore equals the sum of the rounded amounts later used as weights.
                redemptionBasketItemTotalAmount += NumberUtil.getMoneyAfterRound(redemptionBasketItem.Quantity.Value * redemptionBasketItem.SellPrice);
            }

            // The basket total comes from the result's discount basket items and still includes
            // the redemption products, which isGreaterThenRequireAmount subtracts again.
            decimal? totalAmount = BasketItemUtil.totalSellMoney(result.DiscountBasketItems);      // 购物车中商品的总价金额

            // 判断是否金额满足要求
            bool isGreaterThenRequireAmount = this.isGreaterThenRequireAmount(totalAmount, promotion, redemptionBasketItemTotalAmount);

            // 是否可以享受优惠
            bool canDoPromotion = isHas && isGreaterThenRequireAmount;

            // With DoPromotion false only eligibility is checked and reasons are recorded; nothing
            // is split or moved, but the return value is the same.
            if (canDoPromotion && pretreatorContext.DoPromotion)
            {
                // The group holds a clone, yet the redemption items passed below belong to the
                // uncloned promotion and carry the SellPrice values set above. The redemption pass
                // runs before the normal pass.
                DiscountCompositeGroup discountCompositeGroup = this.initDiscountCompositeGroup(context, promotion, true);
                discountCompositeGroup.addUseCount(1);

                //设置预期的匹配项
                if (expectedRuleItem != null)
                {
                    discountCompositeGroup.addExpectedRuleItem(new ExpectedMatchedRuleItem(expectedRuleItem, 1));
                }

                // 处理换购的商品的优惠
                addBasketItemRedemptionDiscounts(pretreatorContext, redemptionBasketItems, discountCompositeGroup, redemptionBasketItemTotalAmount);

                // 处理普通的商品的优惠
                addBasketItemNormalDiscounts(pretreatorContext, discountCompositeGroup);
            }

            // Reasons are recorded whenever a check fails, even with DoPromotion false. A missing
            // product takes precedence over an unmet amount, so at most one reason is added.
            if (!isHas)
            {
                //没有可以参加活动的商品
                context.HandlerContext.addPromotionReason(result, new PromotionReason(promotion, PromotionReasonType.BasketItem));
            }
            else if (!isGreaterThenRequireAmount)
            {
                //总消费未达到享受优惠的最低金额
                context.HandlerContext.addPromotionReason(result, new PromotionReason(promotion, PromotionReasonType.MoneyRequire));
            }

            return canDoPromotion;
        }

        /// <summary>
        /// Walks the pretreator's basket items from the end, splitting each line at its full
        /// quantity and moving it to the target list. Each line gets a DiscountType.NONE composite
        /// with rate 100 and zero discount price and money, so it joins the group without being
        /// reduced.
        /// </summary>
        private void addBasketItemNormalDiscounts(DiscountPretreatorContext pretreatorContext,DiscountCompositeGroup discountCompositeGroup) 
        {
            for (int i = pretreatorContext.BasketItems.Count - 1; i >= 0; --i)
            {
                BasketItem basketItem = pretreatorContext.BasketItems[i];
                BasketItem targetBasketItem = BasketItemUtil.splitBasketItem(pretreatorContext.DiscountResult, basketItem, basketItem.Quantity);
                pretreatorContext.moveToTrg(targetBasketItem);

                DiscountComposite discountComposite = new DiscountComposite(discountCompositeGroup, targetBasketItem);
                discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                discountComposite.CalculateType = CalculateType.Money;
                discountComposite.DiscountType = DiscountType.NONE;
                discountComposite.Quantity = basketItem.Quantity;
                discountComposite.DiscountPrice = decimal.Zero;
                discountComposite.Discount = 100m;
                discountComposite.DiscountMoney = decimal.Zero;
                discountComposite.CredentialPrice = basketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
                discountComposite.CredentialMoney = basketItem.getTotalMoney(DiscountMode.Enjoy_Promotion);

                targetBasketItem.addDiscountComposite(discountComposite);
            }
        }

        private void addBasketItemRedemptionDiscounts(DiscountPretreatorContext pretreatorContext,IList<RedemptionBasketItem> redemptionBasketItems, DiscountCompositeGroup discountCompositeGroup, decimal? redemptionBasketItemTotalAmount)
        {
            PromotionProductRedemption promotion = pretreatorContext.PromotionRule as PromotionProductRedemption;

            // Example: redemption items totalling 50.00 with a RedemptionPrice of 35.00 leave
            // 15.00 to discount.
            decimal? discountableTotalAmount = redemptionBasketItemTotalAmount - promotion.RedemptionPrice; // 优惠的总金额 = 换购商品的总价 - 换购活动的价格

            decimal? balanceDiscountMoney = discountableTotalAmount;

            // Items after the first get a share proportional to their rounded line amount. Index
            // 0, reached last, takes the remaining balance, so the shares add up exactly despite
            // rounding. Example: A is 2×10.00=20.00 and B is 1×30.00=30.00, with a discount of
            // 15.00. B gets 30/50×15 = 9.00, then A gets the remaining 6.00.
            for (int i = redemptionBasketItems.Count - 1; i >= 0; --i)
            {
                RedemptionBasketItem redemptionBasketItem = redemptionBasketItems[i];

                decimal? discountMoney = null;

                if (i == 0)
                {
                    discountMoney = balanceDiscountMoney;
                }
                else 
                {
                    discountMoney = NumberUtil.getMoneyAfterRound(
                        NumberUtil.getMoneyAfterRound(
                            redemptionBasketItem.Quantity.Value * 
                            redemptionBasketItem.SellPrice) /
                        redemptionBasketItemTotalAmount *
                        discountableTotalAmount);
                    
                    balanceDiscountMoney = balanceDiscountMoney - discountMoney;
                }

                addRedemptionDiscountComposites(pretreatorContext, redemptionBasketItem, discountCompositeGroup, discountMoney);
            }
        }

        /// <summary>
        /// 生产菜品
        /// </summary>
        /// <param name="pretreatorContext"></param>
        /// <param name="redemptionBasketItem"></param>
        /// <param name="discountCompositeGroup"></param>
        /// <param name="discountMoney"></param>
        private void addRedemptionDiscountComposites(
            DiscountPretreatorContext pretreatorContext,
            RedemptionBasketItem redemptionBasketItem,
            DiscountCompositeGroup discountCompositeGroup, decimal? discountMoney)
        {
            // Spreads one redemption item's discount money over the basket lines of its product
            // until the item's quantity is used up. tempDiscountMoney tracks money not yet
            // assigned, and balanceQuantity tracks units not yet covered.
            decimal? tempDiscountMoney = discountMoney;
            decimal? balanceQuantity = redemptionBasketItem.Quantity;

            // Basket lines of the redeemed product are consumed from the end of the list. The line
            // at index 0, when it holds that product, is the last resort for any remaining quantity.
            for (int i = pretreatorContext.BasketItems.Count - 1; i >= 0; --i)
            {
                BasketItem tempBasketItem = pretreatorContext.BasketItems[i];   //购物车商品
                if (tempBasketItem.ProductUid != redemptionBasketItem.ProductUid)
                {
                    continue;
                }
                decimal? quantity = tempBasketItem.Quantity;                    //商品数量

                // A line holding more units than are still needed is only partly taken: quantity
                // is capped at the remaining balance.
                if (quantity.Value.CompareTo(balanceQuantity.Value) > 0)
                {
                    quantity = balanceQuantity;
                }

                balanceQuantity = balanceQuantity - quantity;

                decimal? curDiscountMoney = null;

                // The line that completes the quantity, or the line at index 0, takes all money
                // not yet assigned, so rounding leftovers land on the last line used. Example: an
                // item of 3 units with 9.00 off and two lines of 2 units. The first line gets
                // 9×2/3 = 6.00; the second supplies 1 unit and takes the remaining 3.00.
                if (i == 0 || balanceQuantity.Value.CompareTo(decimal.Zero) <= 0)
                {
                    curDiscountMoney = tempDiscountMoney;
                }
                else 
                {
                    curDiscountMoney = NumberUtil.getMoneyAfterRound(discountMoney * quantity / redemptionBasketItem.Quantity);
                    tempDiscountMoney = tempDiscountMoney - curDiscountMoney;
                }

                // 拆分出折扣计算后要输出的菜单项，并将该菜品添加到要输出的菜单项中
                BasketItem targetBasketItem = BasketItemUtil.splitBasketItem(pretreatorContext.DiscountResult, tempBasketItem, quantity);
                pretreatorContext.moveToTrg(targetBasketItem);

                // credentialPrice is the line's total price under Enjoy_Promotion; credentialMoney
                // is that price times the quantity taken, rounded.
                decimal? credentialPrice = tempBasketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);   //菜品的交易价格
                decimal? credentialMoney = NumberUtil.getMoneyAfterRound(credentialPrice * quantity);  //菜品的交易金额

                DiscountComposite discountComposite = new DiscountComposite(discountCompositeGroup, targetBasketItem);
                discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                discountComposite.CalculateType = CalculateType.Money;
                discountComposite.DiscountType = DiscountType.PROMOTION_PRODUCT_REDEMPTION;
                discountComposite.Quantity = quantity;
                // Discount is the percentage of the price kept. With price 10.00, 2 units and 6.00
                // off, credentialMoney is 20.00 and the rate is 100 − 30 = 70. A zero
                // credentialMoney gives 100 instead of dividing by zero.
                discountComposite.Discount = credentialMoney.GetValueOrDefault().CompareTo(decimal.Zero) != 0 ? NumberUtil.getRateAfterRound(100m - ((curDiscountMoney / credentialMoney * 100m))) : 100m; // 折扣
                discountComposite.DiscountMoney = curDiscountMoney;
                // DiscountPrice is the reduction per unit: with the same numbers, (20.00 − 6.00)/2
                // = 7.00 per unit remains, so 10.00 − 7.00 = 3.00.
                discountComposite.DiscountPrice = credentialPrice - NumberUtil.getPriceAfterRound((credentialMoney - curDiscountMoney) / quantity);
                discountComposite.CredentialPrice = credentialPrice;
                discountComposite.CredentialMoney = credentialMoney;

                targetBasketItem.addDiscountComposite(discountComposite);

                // Once the quantity is covered the loop stops, so lines of the same product nearer
                // the start of the list stay untouched.
                if (balanceQuantity.Value.CompareTo(decimal.Zero) <= 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 判断一个金额是否大于购物车中评估优惠规则要求的消费金额
        /// </summary>
        /// <param name="totalAmount">购物车中商品的总价金额</param>
        /// <param name="promotionProductRedemption">换购活动</param>
        /// <param name="redemptionBasketItemTotalAmount">换购商品的总价金额</param>
        /// <returns></returns>
        private bool isGreaterThenRequireAmount(decimal? totalAmount, PromotionProductRedemption promotionProductRedemption,
            decimal? redemptionBasketItemTotalAmount)
        {
            // The spend outside the redemption products must reach RequireTotalAmount. A total of
            // 120.00 with 50.00 of redemption products leaves 70.00, which meets a requirement of
            // 60.00; equality also passes. If either amount is null the difference is null and
            // .Value throws.
            return (totalAmount - redemptionBasketItemTotalAmount).Value.CompareTo(promotionProductRedemption.RequireTotalAmount) >= 0;
        }

        /// <summary>
        /// Matches by ProductUid alone and ignores quantity, so a line of any quantity satisfies a
        /// redemption item.
        /// </summary>
        private bool isInBasketItems(IList<BasketItem> basketItems, BasketItem redemptionBasketItem)
        {
            foreach (BasketItem basketItem in basketItems)
            {
                if (basketItem.ProductUid == redemptionBasketItem.ProductUid)
                {
                    return true;
                }
            }
            return false;
        }

        public override void filterPromotionsWithBasket(DiscountContext context, List<PromotionRuleConfiguration> items)
        {   
            // 删掉不满足条件的优惠
            for (int i = items.Count - 1; i >= 0; --i)
            {
                // The loop walks backwards, so RemoveAt leaves the indexes still to be visited
                // unchanged. A promotion is dropped only when none of its redemption products
                // remains after filtering; tryDoPromotion later requires all of them. The cast
                // throws for entries of any other configuration type.
                PromotionRuleConfiguration item = items[i];
                PromotionProductRedemption promotionProductRedemption = (PromotionProductRedemption)item;
                IList<BasketItem> matchingBasketItems = this.filterBasketItems(context, promotionProductRedemption, context.Basket.BasketItems, null);
                if (matchingBasketItems.Count == 0)
                {
                    context.HandlerContext.addPromotionReason(new PromotionReason(promotionProductRedemption, PromotionReasonType.BasketItem));
                    items.RemoveAt(i);
                }
            }
        }

        public override IList<BasketItem> filterBasketItems(DiscountContext context, PromotionRuleConfiguration promotion, IList<BasketItem> basketItems, ExpectedMatchingRuleItem expectedItem)
        {
            PromotionProductRedemption promotionProductRedemption = (PromotionProductRedemption)promotion;

            // The group exists only so RuleFilter can decide which lines may enjoy this discount
            // model, so the promotion is not cloned.
            DiscountCompositeGroup discountCompositeGroup = this.initDiscountCompositeGroup(context, promotion, false);

            //过滤出能够享受优惠、且与活动匹配菜品
            basketItems = context.HandlerContext.RuleFilter.basketItemsEnjoyDiscountModel(basketItems, discountCompositeGroup);
            // An empty list is returned as it is, skipping the product filter.
            if (basketItems.Count <= 0)
            {
                return basketItems;
            }

            //换购的商品列表
            IList<RedemptionBasketItem> redemptionBasketItems = promotionProductRedemption.RedemptionItems;
            List<long> productUids = redemptionBasketItems.Select(i => i.ProductUid).ToList();

            // 只保留换购的商品
            for (int i = basketItems.Count - 1; i >= 0; --i)
            {
                // Keeps only lines whose product is one of the redemption products; removing from
                // the end keeps the remaining indexes valid.
                BasketItem basketItem = basketItems[i];
                if (!productUids.Contains(basketItem.ProductUid))
                {
                    basketItems.RemoveAt(i);
                }
            }

            return basketItems;
        }

        /// <summary>
        /// Returns true when the line's product is one of the redemption products, regardless of
        /// quantity or price.
        /// </summary>
        public override bool isInScope(DiscountContext context, PromotionRuleConfiguration promotion, BasketItem basketItem)
        {
            PromotionProductRedemption promotionProductRedemption = (PromotionProductRedemption)promotion;

            IList<RedemptionBasketItem> redemptionBasketItems = promotionProductRedemption.RedemptionItems;
            foreach (BasketItem redemptionBasketItem in redemptionBasketItems)
            {
                if (basketItem.ProductUid == redemptionBasketItem.ProductUid)
                {
                    return true;
                }
            }
            return false;  
        }
    }
}
