/*
 * Applies a buy-one, second-at-a-discount promotion to basket items during checkout. The promotion
 * engine first narrows candidate promotions with filterPromotionsWithBasket and filterBasketItems.
 * It then calls getStackableTimes to find how many times one promotion may apply. tryDoPromotion
 * applies it up to that many times. Each pass sorts the items, picks one second-half unit from the
 * front of the sorted list and one full-price unit from the back, splits those quantities off into
 * their own basket items, and attaches a DiscountComposite to each of them. SelectProduct holds
 * the quantities chosen in one pass, so the two picks never claim the same unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.util;

namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion.impl
{
    /// <summary>
    /// Plugs into the PromotionDSLRule pipeline under the PROMOTION_PRODUCT_HALF_PRICE model type.
    /// </summary>
    public class PromotionSecondHalfPriceRule : PromotionDSLRule
    {
        /// <summary>
        /// Each new instance adds itself to the shared DiscountRegistrator, so constructing one
        /// also makes it available to the engine.
        /// </summary>
        public PromotionSecondHalfPriceRule()
        {
            DiscountRegistrator.Instance.addRule(this);
        }

        public override DiscountModelType getDiscountModelType()
        {
            return DiscountModelType.PROMOTION_PRODUCT_HALF_PRICE;
        }

        /// <summary>
        /// Fetches the promotion groups for the user, date and optional coupon from the data
        /// provider, then upcasts them to the base configuration type.
        /// </summary>
        public override List<PromotionRuleConfiguration> loadPromotions(Nullable<int> userId, Nullable<DateTime> date, Nullable<long> promotionCouponUid)
        {
            IList<PromotionSecondProductHalfPriceGroup> rules = DataProviderManager.DataProvider.getPromotionSecondProductHalfPriceGroups(userId, date, promotionCouponUid);
            return rules.Cast<PromotionRuleConfiguration>().ToList();
        }

        /// <summary>
        /// Builds the group that discount composites hang from. The promotion is copied only when
        /// clonePromotion is true, which doPromotion requests so that each applied pass owns its
        /// own model.
        /// </summary>
        public override DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context, PromotionRuleConfiguration promotion,bool clonePromotion=false)
        {
            DiscountModel discountModel = new DiscountModel(getDiscountModelType(), clonePromotion ? promotion.Clone<PromotionSecondProductHalfPriceGroup>():promotion);
            DiscountCompositeGroup discountCompositeGroup = new DiscountCompositeGroup(discountModel);

            // Promotions that allow the customer discount register a combined CUSTOMER_DISCOUNT
            // model, so both can apply to the same items.
            if (promotion.PromotionRule.EnjoyCustomerDiscount)
            {
                discountCompositeGroup.addCombinedDiscountModel(new DiscountModel(DiscountModelType.CUSTOMER_DISCOUNT));
            }
            return discountCompositeGroup;
        }

        /// <summary>
        /// Returns true when at least one pass matched. When DoPromotion is false, the method only
        /// checks whether a match is possible and applies nothing.
        /// </summary>
        public override bool tryDoPromotion(DiscountPretreatorContext pretreatorContext)
        {
            DiscountContext context = pretreatorContext.DiscountContext;
            DiscountResult result = pretreatorContext.DiscountResult;
            PromotionSecondProductHalfPriceGroup promotion = pretreatorContext.PromotionRule as PromotionSecondProductHalfPriceGroup;
            IList<BasketItem> basketItems = pretreatorContext.BasketItems;
            ExpectedMatchingRuleItem expectedRuleItem = pretreatorContext.ExpectedRuleItem;
            int stackableCount = pretreatorContext.StackableTimes;

            // Sorting is needed because the second-half unit is taken from the front of the list
            // and the full-price unit from the back.
            context.HandlerContext.SortCalculator.sort(basketItems, BasketItemSortType.ASC);

            bool isMatchedPromotion = false;
            // Each pass needs two units. With a stackable count of 3 and five eligible units,
            // passes one and two match, and pass three stops at the filter once only one unit is
            // left, assuming the earlier split units were moved out of basketItems.
            for (int i = 0; i < stackableCount; i++)
            {
                // A fresh SelectProduct per pass, so quantities chosen in an earlier pass do not
                // count against this one.
                SelectProduct selectProduct = new SelectProduct();
                bool matched = tryMatchPromotion(context, result, basketItems, promotion, selectProduct);
                if (matched)
                {
                    isMatchedPromotion = true;
                    // Splitting must happen before doPromotion, because the composites are
                    // attached to the split-off items and not to the originals.
                    if (pretreatorContext.DoPromotion)
                    {
                        splitAvailableBasketItems(pretreatorContext, selectProduct);
                        doPromotion(context, result, promotion, selectProduct, expectedRuleItem);
                    }
                    else
                    {
                        // In check-only mode a single match answers the question, so no further
                        // passes run.
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
            // A reason is logged only when no pass matched, including when stackableCount is 0.
            if (!isMatchedPromotion)
            {
                context.HandlerContext.addPromotionReason(result, new PromotionReason(promotion, PromotionReasonType.BasketItem));
            }
            return isMatchedPromotion;
        }

        /// <summary>
        /// Replaces each selected item with a new basket item holding exactly its UseQuantity,
        /// moves that item to the target set, and updates the selection so that doPromotion sees
        /// the split items.
        /// </summary>
        private void splitAvailableBasketItems(DiscountPretreatorContext pretreatorContext, SelectProduct selectProduct)
        {
            foreach (SelectBasketItem selectedBasketItem in selectProduct.NormalProducts.getDatas())
            {
                BasketItem tgBasketItem = BasketItemUtil.splitBasketItem(pretreatorContext.DiscountResult, selectedBasketItem.BasketItem, selectedBasketItem.UseQuantity);
                selectedBasketItem.BasketItem = tgBasketItem;
                pretreatorContext.moveToTrg(tgBasketItem);
            }

            foreach (SelectBasketItem selectedBasketItem in selectProduct.SecondHalfProducts.getDatas())
            {
                BasketItem tgBasketItem = BasketItemUtil.splitBasketItem(pretreatorContext.DiscountResult, selectedBasketItem.BasketItem, selectedBasketItem.UseQuantity);
                selectedBasketItem.BasketItem = tgBasketItem;
                pretreatorContext.moveToTrg(tgBasketItem);
            }
        }

        /// <summary>
        /// Starts unlimited, caps the count at the configured maximum discountable quantity, and
        /// lets coupon settings override both.
        /// </summary>
        public override int getStackableTimes(DiscountContext context, DiscountResult result, PromotionRuleConfiguration item, ExpectedMatchingRuleItem expectedItem)
        {
            PromotionSecondProductHalfPriceGroup promotion = (PromotionSecondProductHalfPriceGroup)item;

            int stackableCount = int.MaxValue;
            if (promotion.PromotionRuleMaxDiscountableQuantity != null)
            {
                // The decimal maximum is truncated to int by the cast, so a maximum of 2.5 allows
                // 2 passes.
                stackableCount = (int)(promotion.PromotionRuleMaxDiscountableQuantity.Value);
            }

            // With coupons on, the count is the coupons held times couponToTimes. For example, 3
            // coupons at 2 times each allow 6 passes. Holding no coupons allows 0, and an
            // unlimited couponToTimes stays unlimited rather than being multiplied.
            if (promotion.isOpenPromotionCoupon())
            {
                int availableCouponSize = context.DiscountCredential.getCouponSize(promotion.PromotionCoupon.Uid);
                if (availableCouponSize > 0)
                {
                    stackableCount = promotion.couponToTimes() == int.MaxValue ? int.MaxValue : availableCouponSize * promotion.couponToTimes();
                }
                else
                {
                    stackableCount = 0;
                }
            }
            return stackableCount;
        }

        /// <summary>
        /// Records one use of the promotion on a cloned group, then attaches the zero-discount
        /// full-price composites and the discounted second-half composites for the units picked in
        /// this pass.
        /// </summary>
        private void doPromotion(DiscountContext context, DiscountResult result, PromotionSecondProductHalfPriceGroup promotion, SelectProduct selectProduct, ExpectedMatchingRuleItem expectedRuleItem)
        {
            DiscountCompositeGroup discountCompositeGroup = this.initDiscountCompositeGroup(context, promotion,true);

            discountCompositeGroup.addUseCount(1);

            if (expectedRuleItem != null)
            {
                // Links the expected rule item to this group with a count of 1, one per applied
                // pass.
                discountCompositeGroup.addExpectedRuleItem(new ExpectedMatchedRuleItem(expectedRuleItem, 1));
            }

            //处理正价商品
            addNormalBasketItemsDiscount(promotion, discountCompositeGroup, selectProduct.NormalProducts.getDatas());

            //处理促销商品
            addSecondHalfBasketItemsDiscount(promotion, discountCompositeGroup, selectProduct.SecondHalfProducts.getDatas());
        }

        /// <summary>
        /// Returns false only when too few units qualify. After the quantity check, both picks
        /// always run and true is returned.
        /// </summary>
        private bool tryMatchPromotion(DiscountContext context, DiscountResult result, IList<BasketItem> basketItems, PromotionSecondProductHalfPriceGroup promotion, SelectProduct selectProduct)
        {
            IList<BasketItem> availableBasketItems = filterBasketItemByQuantity(promotion, basketItems);
            if (availableBasketItems == null)
            {
                return false;
            }

            // The second-half pick must run first. matchNormalProduct then sees that quantity as
            // already used through getAvailableQuantity.
            matchSecondHalfProduct(availableBasketItems, promotion, selectProduct);
            matchNormalProduct(availableBasketItems, promotion, selectProduct);

            return true;
        }

        /// <summary>
        /// 过滤出符合折扣数量条件的商品
        /// </summary>
        /// <param name="promotion"></param>
        /// <param name="basketItems"></param>
        /// <returns>正价数量和促销数量和大于等于2时，返回所有购物篮明细，否则返回null</returns>
        private IList<BasketItem> filterBasketItemByQuantity(PromotionSecondProductHalfPriceGroup promotion, IList<BasketItem> basketItems)
        {
            // Two units are the minimum for one pass: one at full price and one discounted.
            int needQuantity = 2;
            // When LimitSameProduct is 1, both units must share a ProductUid.
            if (promotion.LimitSameProduct != null && promotion.LimitSameProduct == 1)
            {
                //同一种商品
                Dictionary<long, decimal> productQuantity = new Dictionary<long, decimal>();
                long? productUid = null;
                // Sums quantity per ProductUid in list order and stops at the first product
                // reaching 2. For example, with items A×1, B×1, A×1, A reaches 2 at the third item
                // and both A lines are returned. Quantity must be non-null here, or .Value throws.
                foreach (BasketItem tmp in basketItems)
                {
                    decimal oldQuantity;
                    if (!productQuantity.TryGetValue(tmp.ProductUid, out oldQuantity))
                    {
                        oldQuantity = 0;
                    }
                    decimal newQuantity = oldQuantity + tmp.Quantity.Value;
                    if (newQuantity >= 2)
                    {
                        productUid = tmp.ProductUid;
                        break;
                    }
                    productQuantity[tmp.ProductUid] = newQuantity;
                }
                
                return productUid == null ? null : basketItems.Where(i => i.ProductUid == productUid).ToList();
            }
            else
            {
                // Running total across all products. A null Quantity makes the total null, and
                // after that no comparison succeeds, so the method falls through to null.
                Nullable<decimal> quantity = decimal.Zero;
                foreach (BasketItem basketItem in basketItems)
                {
                    quantity += basketItem.Quantity;
                    if (quantity >= needQuantity)
                    {
                        // A copy is returned, so later filtering does not change the caller's
                        // list.
                        return new List<BasketItem>(basketItems);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Walks from the end of the sorted list to pick one full-price unit, skipping quantity
        /// already claimed. Fractional lines are combined: lines of 0.4 and 0.6 taken from the end
        /// make up the unit together.
        /// </summary>
        private bool matchNormalProduct(IList<BasketItem> availableBasketItems, PromotionSecondProductHalfPriceGroup promotionSecondProductHalfPriceGroup, SelectProduct selectProduct)
        {
            decimal needQuantity = 1;
            for (int i = availableBasketItems.Count - 1; i >= 0; i--)
            {
                BasketItem basketItem = availableBasketItems[i];
                decimal availableQuantity = getAvailableQuantity(basketItem, selectProduct);
                
                if (availableQuantity.CompareTo(needQuantity) >= 0)
                {
                    selectProduct.addNormalProduct(new SelectBasketItem(basketItem, needQuantity));
                    needQuantity = 0;
                    break;
                }
                else
                {
                    // When the line cannot cover the rest, all of its available quantity is taken
                    // and the loop moves on. A line with nothing left still gets an entry with
                    // zero quantity.
                    selectProduct.addNormalProduct(new SelectBasketItem(basketItem, availableQuantity));
                    needQuantity -= availableQuantity;
                }
            }

            if (needQuantity > decimal.Zero)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pick as matchNormalProduct but walking from the start, so the discounted unit comes
        /// from the low end of the sort order. With one line of quantity 2, this takes 1 and the
        /// full-price pick takes the other 1 from the same line.
        /// </summary>
        private bool matchSecondHalfProduct(IList<BasketItem> availableBasketItems, PromotionSecondProductHalfPriceGroup promotion, SelectProduct selectProduct)
        {
            decimal needQuantity = 1;
            for (int i = 0; i < availableBasketItems.Count; i++)
            {
                BasketItem basketItem = availableBasketItems[i];
                decimal availableQuantity = getAvailableQuantity(basketItem, selectProduct);
                
                if (availableQuantity.CompareTo(needQuantity) >= 0)
                {
                    selectProduct.addSecondHalfProduct(new SelectBasketItem(basketItem, needQuantity));
                    needQuantity = 0;
                    break;
                }
                else
                {
                    selectProduct.addSecondHalfProduct(new SelectBasketItem(basketItem, availableQuantity));
                    needQuantity -= availableQuantity;
                }
            }

            if (needQuantity > decimal.Zero)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Line quantity minus what this pass already chose from it in either role. The line's
        /// Quantity must be non-null or .Value throws.
        /// </summary>
        private decimal getAvailableQuantity(BasketItem basketItem, SelectProduct selectProduct)
        {
            Nullable<decimal> availableQuantity = basketItem.Quantity;
            availableQuantity = availableQuantity - selectProduct.getNormalProductUseQuantity(basketItem);
            availableQuantity = availableQuantity - selectProduct.getSecondHalfProductUseQuantity(basketItem);
            return availableQuantity.Value;
        }

        private void addSecondHalfBasketItemsDiscount(PromotionSecondProductHalfPriceGroup promotion, DiscountCompositeGroup discountCompositeGroup, IList<SelectBasketItem> secondHalfProducts)
        {
            // A missing SecondProductDiscount defaults to 50, a percentage of the price that is
            // kept.
            Nullable<decimal> discount = promotion.SecondProductDiscount != null ? promotion.SecondProductDiscount : 50;

            foreach (SelectBasketItem selectedBasketItem in secondHalfProducts)
            {
                BasketItem tmpBasketItem = selectedBasketItem.BasketItem;

                // The price and money are read under the Enjoy_Promotion mode, which is the base
                // the discount is computed from.
                Nullable<decimal> promotionProductReceivablePrice = tmpBasketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
                Nullable<decimal> promotionProductReceivableMoney = tmpBasketItem.getTotalMoney(DiscountMode.Enjoy_Promotion);

                // discountPrice is the price after the discount. For example, a price of 30 with
                // discount 50 gives 15, and quantity 1 gives money 15. The composite then stores
                // the reduction, 30 - 15 = 15.
                Nullable<decimal> discountPrice = NumberUtil.getPriceAfterRound((promotionProductReceivablePrice * discount)/100);
                // Uses the item's own Quantity, which after splitting is the quantity that was
                // split off for this pass.
                Nullable<decimal> discountMoney = NumberUtil.getMoneyAfterRound(discountPrice * (tmpBasketItem.Quantity));

                DiscountComposite discountComposite = new DiscountComposite(discountCompositeGroup, tmpBasketItem);
                discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                discountComposite.CalculateType = CalculateType.Discount;
                discountComposite.DiscountType = DiscountType.PROMOTION_PRODUCT_HALF_PRICE;
                discountComposite.Quantity = tmpBasketItem.Quantity;
                discountComposite.Discount = discount;
                discountComposite.DiscountPrice = promotionProductReceivablePrice - discountPrice;
                discountComposite.DiscountMoney = promotionProductReceivableMoney - discountMoney;

                // The credential fields keep the pre-discount price and money that the reduction
                // was taken from.
                discountComposite.CredentialPrice = promotionProductReceivablePrice;
                discountComposite.CredentialMoney = promotionProductReceivableMoney;

                tmpBasketItem.addDiscountComposite(discountComposite);
            }
        }

        /// <summary>
        /// Full-price units get a composite with Discount 100 and zero reduction. This ties them to
        /// the same group as the discounted unit without lowering their price.
        /// </summary>
        private void addNormalBasketItemsDiscount(PromotionSecondProductHalfPriceGroup promotion, DiscountCompositeGroup discountCompositeGroup, IList<SelectBasketItem> normalProducts)
        {
            foreach (SelectBasketItem selectedBasketItem in normalProducts)
            {  
                BasketItem tmpBasketItem = selectedBasketItem.BasketItem;
                DiscountComposite discountComposite = new DiscountComposite(discountCompositeGroup, tmpBasketItem);
                discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;              
                discountComposite.CalculateType = CalculateType.Discount;                                              
                discountComposite.DiscountType = DiscountType.NONE;
                discountComposite.Quantity = tmpBasketItem.Quantity;
                discountComposite.Discount = 100;
                discountComposite.DiscountPrice = decimal.Zero;
                discountComposite.DiscountMoney = decimal.Zero;

                discountComposite.CredentialPrice = tmpBasketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
                discountComposite.CredentialMoney = tmpBasketItem.getTotalMoney(DiscountMode.Enjoy_Promotion);
                
                tmpBasketItem.addDiscountComposite(discountComposite);
            }
        }

        /// <summary>
        /// Drops promotions that no basket item can take and logs a BasketItem reason for each. The
        /// loop runs backwards so that RemoveAt does not shift items still waiting to be checked.
        /// </summary>
        public override void filterPromotionsWithBasket(DiscountContext context, List<PromotionRuleConfiguration> items)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                PromotionSecondProductHalfPriceGroup promotion = (PromotionSecondProductHalfPriceGroup)items[i];
                IList<BasketItem> availableItems = filterBasketItems(context, promotion, context.Basket.BasketItems, null);

                if (availableItems.Count == 0)
                {
                    context.HandlerContext.addPromotionReason(new PromotionReason(promotion, PromotionReasonType.BasketItem));
                    items.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Keeps the items that may take this promotion's discount model and then narrows them to
        /// the product scope. expectedItem is not used.
        /// </summary>
        public override IList<BasketItem> filterBasketItems(DiscountContext context, PromotionRuleConfiguration promotion, IList<BasketItem> basketItems, ExpectedMatchingRuleItem expectedItem)
        {
            PromotionSecondProductHalfPriceGroup promotionSecondProductHalfPriceGroup = (PromotionSecondProductHalfPriceGroup)promotion;
            // The group is built without cloning because it is only used to test eligibility and
            // is never given composites.
            DiscountCompositeGroup discountCompositeGroup = this.initDiscountCompositeGroup(context, promotionSecondProductHalfPriceGroup,false);
            basketItems = context.HandlerContext.RuleFilter.basketItemsEnjoyDiscountModel(basketItems, discountCompositeGroup);
            // Returns early on an empty list, so the product scope lookup, which may hit the data
            // provider, is skipped.
            if (!(basketItems.Count > 0))
            {
                return basketItems;
            }

            basketItems = getPromotionAvailableBasketItems(context, promotionSecondProductHalfPriceGroup, basketItems);

            return basketItems;
        }

        /// <summary>
        /// Checks only the product scope for one item, not the discount-model rule filter that
        /// filterBasketItems also applies.
        /// </summary>
        public override bool isInScope(DiscountContext context, PromotionRuleConfiguration item, BasketItem basketItem)
        {
            PromotionSecondProductHalfPriceGroup promotion = (PromotionSecondProductHalfPriceGroup)item;
            IList<BasketItem> basketItems = new List<BasketItem>() { basketItem };
            basketItems = this.getPromotionAvailableBasketItems(context, promotion, basketItems);
            return basketItems.Count > 0;
        }

        /// <summary>
        /// An explicit product list takes precedence over a selection rule. When neither is set,
        /// every item passes.
        /// </summary>
        private IList<BasketItem> getPromotionAvailableBasketItems(cn.dalrerio.peltalin.checkout.vo.DiscountContext context, PromotionSecondProductHalfPriceGroup promotion, IList<BasketItem> basketItems)
        {
            if (basketItems.Count == 0)
            {
                return basketItems;
            }

            if (promotion.PromotionSecondProductHalfPrices.Count > 0)
            {
                IList<long> productUids = promotion.PromotionSecondProductHalfPrices.Select(it => it.ProductUid).ToList();
                basketItems = basketItems.Where(it => productUids.Contains(it.ProductUid)).ToList();
            }
            else if (promotion.PromotionProductSelectionRuleUid != null)
            {
                // The selection rule is fetched from the data provider on every call.
                PromotionProductSelectionRule promotionProductSelectionRule = DataProviderManager.DataProvider.getPromotionProductSelectionRule(promotion.PromotionProductSelectionRuleUid, context.UserId);
                basketItems = PromotionProductSelectionFilter.filter(basketItems, promotionProductSelectionRule);
            }

            return basketItems;
        }



        /// <summary>
        /// Tracks, for one pass, how much of each basket item was chosen as full price and how much
        /// as second half. Items are keyed by BasketItem in two separate SortData collections.
        /// </summary>
        private class SelectProduct
        {
            //选中的正价商品
            private SortData<BasketItem, SelectBasketItem> normalProducts = new SortData<BasketItem, SelectBasketItem>();
            //选中的促销商品
            private SortData<BasketItem, SelectBasketItem> secondHalfProducts = new SortData<BasketItem, SelectBasketItem>();

            /// <summary>
            /// A line that was never chosen reports zero rather than null, so the subtraction in
            /// getAvailableQuantity stays non-null.
            /// </summary>
            public virtual decimal? getSecondHalfProductUseQuantity(BasketItem basketItem)
            {
                SelectBasketItem selectBasketItem = secondHalfProducts.getData(basketItem);
                if (selectBasketItem != null)
                {
                    return selectBasketItem.UseQuantity;
                }

                return decimal.Zero;
            }

            public virtual decimal? getNormalProductUseQuantity(BasketItem basketItem)
            {
                SelectBasketItem selectBasketItem = normalProducts.getData(basketItem);
                if (selectBasketItem != null)
                {
                    return selectBasketItem.UseQuantity;
                }
                return decimal.Zero;
            }

            /// <summary>
            /// Choosing the same basket item again adds to its existing UseQuantity instead of
            /// creating a second entry, so the split creates one item per line.
            /// </summary>
            public virtual void addSecondHalfProduct(SelectBasketItem tgSelectBasketItem)
            {
                SelectBasketItem selectBasketItem = secondHalfProducts.getData(tgSelectBasketItem.BasketItem);
                if (selectBasketItem == null)
                {
                    secondHalfProducts.addData(tgSelectBasketItem.BasketItem, tgSelectBasketItem);
                }
                else
                {
                    selectBasketItem.addUseQuantity(tgSelectBasketItem.UseQuantity);
                }
            }

            public virtual void addNormalProduct(SelectBasketItem tgSelectBasketItem)
            {
                SelectBasketItem selectBasketItem = normalProducts.getData(tgSelectBasketItem.BasketItem);
                if (selectBasketItem == null)
                {
                    normalProducts.addData(tgSelectBasketItem.BasketItem, tgSelectBasketItem);
                }
                else
                {
                    selectBasketItem.addUseQuantity(tgSelectBasketItem.UseQuantity);
                }
            }

            /**
             * @return the normalProducts
             */
            public SortData<BasketItem, SelectBasketItem> NormalProducts
            {                 
                get { return normalProducts; }
                set { normalProducts = value; }
            }

            /**
             * @return the secondHalfProducts
             */
            public SortData<BasketItem, SelectBasketItem> SecondHalfProducts
            {                 
                get { return secondHalfProducts; }
                set { secondHalfProducts = value; }
            }
        }
    }
}
