/*
 * Applies a customer's pass products, each with a count of available uses and a purchase price, as
 * reductions on matching basket items. calculate gets the passes from getAvailablePassProducts,
 * which caps their uses by recorded usage and orders them by the expected pass list, and then runs
 * addPassProductDiscount for each pass. For each matching item, that method claims as many uses as
 * the pass and the product still allow. Each use is priced from the pass money and its use count,
 * and the split-off item gets a composite that brings its price down to that figure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.discount.rule;
using System.Collections;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.data;

namespace cn.dalrerio.peltalin.checkout.discount.rule
{
    public class CustomerPassProductDiscountRule : SingleDiscountRule, DiscountRule
    {
        public CustomerPassProductDiscountRule()
        {
            // Creating an instance is what registers it: the constructor hands this object to the
            // shared DiscountRegistrator.
            DiscountRegistrator.Instance.addRule(this);
        }

        public DiscountModelType getDiscountModelType()
        {
            return DiscountModelType.CUSTOMER_PASS_PRODUCT_DISCOUNT;
        }

        public DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context, PassProduct passProduct)
        {
            DiscountModel discountModel = new DiscountModel(getDiscountModelType());
            // A pass without a PromotionRuleUid gets 0 here through GetValueOrDefault.
            discountModel.PromotionRuleConfiguration.PromotionRule.Uid = passProduct.PromotionRuleUid.GetValueOrDefault();
            discountModel.PromotionRuleConfiguration.CustomerPassProduct.Uid = passProduct.CustomerPassProductUid;
            DiscountCompositeGroup discountCompositeGroup = new DiscountCompositeGroup(discountModel);
            return discountCompositeGroup;
        }

        public bool calculate(DiscountContext context, DiscountResult result, bool doCal=true)
        {
            if (!context.ApplyPassProduct)
            {
                return false;
            }
            IList<PassProduct> passProducts = getAvailablePassProducts(context);
            bool ret = false;
            foreach (PassProduct passProduct in passProducts)
            {
                if (addPassProductDiscount(context, result, passProduct, doCal))
                {
                    ret = true;
                    // With doCal false the call is only a probe: the first pass that could apply
                    // is enough to answer true, so the remaining passes are not tried.
                    if (!doCal)
                    {
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 根据预期的规则，matching计次 basketItems
        /// </summary>
        private IList<SelectBasketItem> getSelectBasketItems(DiscountContext context, IList<BasketItem> basketItems)
        {
            IList<SelectBasketItem> selectBasketItems = new List<SelectBasketItem>();
            foreach (BasketItem item in basketItems)
            {
                SelectBasketItem selectItem = new SelectBasketItem(item, item.Quantity);
                selectBasketItems.Add(selectItem);
            }
            // Quantities that the expected rule has already reserved are taken off per product;
            // whatever is left is what the pass may use.
            foreach (ExpectedMatchingRuleItem expectItem in context.ExpectedRule.ExpectedRuleItems)
            {
                foreach (BasketItem expectedBasketItem in expectItem.BasketItems)
                {
                    decimal? expectedQuantity = expectedBasketItem.Quantity;
                    // The list is walked from the end, so removing the current entry leaves the
                    // lower indexes still to be visited in place. Example: entries of 2 and 3
                    // units of one product with 4 expected: the 3-unit entry is removed and 1 is
                    // carried, then the 2-unit entry drops to 1. Expected quantity left over after
                    // the first entry is dropped.
                    for (int i = selectBasketItems.Count - 1; i >= 0; i--)
                    {
                        SelectBasketItem selectItem = selectBasketItems[i];
                        if (selectItem.BasketItem.ProductUid != expectedBasketItem.ProductUid)
                        {
                            continue;
                        }
                        else if (selectItem.UseQuantity.Value.CompareTo(expectedQuantity) > 0)
                        {
                            selectItem.UseQuantity -= expectedQuantity;
                            break;
                        }
                        else if (selectItem.UseQuantity.Value.CompareTo(expectedQuantity) == 0)
                        {
                            selectBasketItems.Remove(selectItem);
                            break;
                        }
                        else
                        {
                            selectBasketItems.Remove(selectItem);
                            expectedQuantity = expectedQuantity - selectItem.UseQuantity;
                        }
                    }
                }
            }
            return selectBasketItems;
        }

        /// <summary>
        /// Applies one pass and reports whether any item matched. The result's basket items are
        /// narrowed by the rule filter for this pass's group, and reserved quantities are removed.
        /// Each remaining item that belongs to the pass then takes the uses getCurrentTimes allows
        /// and is split off with its own composite.
        /// </summary>
        private bool addPassProductDiscount(DiscountContext context, DiscountResult result, PassProduct passProduct, bool doCal)
        {
            int defaultScale = 100;
            DiscountCompositeGroup discountCompositeGroup = initDiscountCompositeGroup(context, passProduct);
            IList<BasketItem> matchingBasketItems = context.HandlerContext.RuleFilter.basketItemsEnjoyDiscountModel(
                result.DiscountBasketItems, discountCompositeGroup);
            if (matchingBasketItems.Count <= 0)
            {
                return false;
            }
            IList<SelectBasketItem> selectBasketItems = getSelectBasketItems(context, matchingBasketItems);
            //以商品作为基础单位，累加次数
            IDictionary<long, int> productUseTimes = new Dictionary<long, int>();
            bool ret = false;
            foreach (SelectBasketItem selectBasketItem in selectBasketItems)
            {
                if (!isMatchProduct(selectBasketItem, passProduct))
                {
                    continue;
                }
                // This is zero or less when the pass or this product has no uses left, or when the
                // item has less than one whole unit usable; such items are skipped.
                int currentTimes = getCurrentTimes(selectBasketItem, passProduct, productUseTimes);
                if (currentTimes <= 0)
                {
                    continue;
                }
                ret = true;
                // Probe mode answers as soon as one item could take a use, before anything is
                // counted, split or priced.
                if (!doCal)
                {
                    return true;
                }
                discountCompositeGroup.addUseCount(currentTimes);
                //匹配次数后，将本次可匹配的数量从 basketItem中拆分出来
                BasketItem basketItem = BasketItemUtil.splitBasketItem(result, selectBasketItem.BasketItem, currentTimes);
                DiscountComposite discountComposite = new DiscountComposite(discountCompositeGroup, basketItem);
                discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                discountComposite.SubjectType = vo.SubjectType.Goods;
                discountComposite.DiscountType = DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT;
                discountComposite.Quantity = basketItem.Quantity;
                // One unit of the split item is priced as a single use of the pass; getPassPrice
                // lets the final use absorb the division remainder.
                decimal? passPrice = getPassPrice(context, currentTimes, passProduct);
                //如果是计价商品 
                if (basketItem.SellPrice > 0)
                {
                    discountComposite.CalculateType = CalculateType.Discount;
                    //商品折扣比例 = 卡券支付金额/商品售价
                    decimal? discount = NumberUtil.getRateAfterRound(passPrice / basketItem.SellPrice * defaultScale);
                    decimal? credentialPrice = basketItem.getSellPriceAfterDiscount();
                    decimal? credentialMoney = basketItem.getSellMoneyAfterDiscount();
                    // Example: a pass price of 30 and a sell price of 50 give a rate of 60. With a
                    // current price of 50, the pay price is 30 and DiscountPrice is 20, and for 2
                    // units payMoney is 60. The rate is applied to getSellPriceAfterDiscount
                    // rather than to SellPrice, so a price that is already lower ends below the
                    // pass price.
                    decimal? payPrice = NumberUtil.getPriceAfterRound(credentialPrice * discount / 100);
                    decimal? payMoney = NumberUtil.getMoneyAfterRound(payPrice * basketItem.Quantity);
                    discountComposite.Discount = discount;
                    discountComposite.DiscountPrice = credentialPrice - payPrice;
                    discountComposite.DiscountMoney = credentialMoney - payMoney;
                    discountComposite.CredentialPrice = credentialPrice;
                    discountComposite.CredentialMoney = credentialMoney;
                    
                    basketItem.addDiscountComposite(discountComposite);
                }
                else
                {   //非计价商品
                    // With no positive sell price, no rate can be formed, so the pass price itself
                    // becomes the pay price and the rate is kept at 100.
                    discountComposite.CalculateType = CalculateType.Price;
                    decimal? credentialPrice = basketItem.getSellPriceAfterDiscount();
                    decimal? credentialMoney = basketItem.getSellMoneyAfterDiscount();
                    decimal? payPrice = NumberUtil.getPriceAfterRound(passPrice);
                    // Money comes from the unrounded pass price times quantity, not from the
                    // rounded payPrice.
                    decimal? payMoney = NumberUtil.getMoneyAfterRound(passPrice*basketItem.Quantity);
                    discountComposite.Discount = 100;
                    discountComposite.DiscountPrice = credentialPrice - payPrice;
                    discountComposite.DiscountMoney = credentialMoney - payMoney;
                    discountComposite.CredentialPrice = credentialPrice;
                    discountComposite.CredentialMoney = credentialMoney;
                    basketItem.addDiscountComposite(discountComposite);
                }
                // Uses are recorded only after the composite is added, so getCurrentTimes for the
                // next item subtracts them from both the pass total and this product's own limit.
                int nowTimes;
                if (!productUseTimes.TryGetValue(selectBasketItem.BasketItem.ProductUid, out nowTimes))
                {
                    nowTimes = 0;
                }
                productUseTimes[selectBasketItem.BasketItem.ProductUid] = nowTimes + currentTimes;
            }
            return ret;
        }

        /// <summary>
        /// 当次可用次数为总剩余可用次数
        /// </summary>
        /// <param name="productUseTimes">已匹配次数</param>
        private int getCurrentTimes(SelectBasketItem selectBasketItem, PassProduct passProduct, IDictionary<long, int> productUseTimes)
        {
            // Starts from the pass's available uses minus everything already claimed in this call
            // across all products. It then caps that by the item's usable quantity and, for a
            // product listed on the pass, by that product's own remaining uses. Example: 10
            // available, 3 claimed on A and 4 on B, and an A item with 5 units and an A limit of
            // 4: 10-7=3, min(3,5)=3, min(3,4-3)=1.
            int currentTimes = passProduct.AvailableTimes;//次卡可用次数
            foreach (int time in productUseTimes.Values)
            {
                currentTimes -= time;
            }
            // The cast drops any fraction, so 2.5 usable units allow 2 uses.
            currentTimes = Math.Min(currentTimes, (int)selectBasketItem.UseQuantity.Value);
            foreach (PassProductItem item in passProduct.Items)
            {
                if (selectBasketItem.BasketItem.ProductUid == item.ProductUid)
                {
                    int nowTimes;
                    if (!productUseTimes.TryGetValue(selectBasketItem.BasketItem.ProductUid, out nowTimes))
                    {
                        nowTimes = 0;
                    }
                    currentTimes = Math.Min(currentTimes, item.AvailableTimes - nowTimes);
                    break;
                }
            }
            return currentTimes;
        }

        /// <summary>
        /// 商品在次卡明细中或为次卡指定商品时匹配
        /// </summary>
        private bool isMatchProduct(SelectBasketItem selectBasketItem, PassProduct passProduct)
        {
            foreach (PassProductItem item in passProduct.Items)
            {
                if (selectBasketItem.BasketItem.ProductUid == item.ProductUid)
                {
                    return true;
                }
            }
            // An item not listed on the pass still matches when it is the pass's own product; such
            // an item is then capped only by the pass total.
            if (selectBasketItem.BasketItem.ProductUid == passProduct.ProductUid)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gives the price of one use: the pass money (ActualPrice, or Price when that is null)
        /// divided by the use count from getTimes.
        /// </summary>
        private decimal? getPassPrice(DiscountContext context, int currentTimes, PassProduct passProduct)
        {
            decimal? passMoney = passProduct.ActualPrice;
            if (passMoney == null)
            {
                passMoney = passProduct.Price;
            }
            int times = passProduct.getTimes(context);//取总次数还是单品次数

            // A use count of 0 makes this decimal division throw DivideByZeroException.
            decimal? passPrice = passMoney.GetValueOrDefault() / times;
            int leftCurrentTimes = passProduct.TotalAvailableTimes - currentTimes;
            // When this claim uses up TotalAvailableTimes, the price becomes the pass money minus
            // times-1 regular uses, so all the uses add up to the pass money. For example, 100
            // over 3 uses gives 33.33… each and the rest for the last.
            if (leftCurrentTimes == 0)
            {   //最后一笔
                decimal? earlierUsesPrice = passPrice * (times - 1);
                return passMoney - earlierUsesPrice;
            }
            return passPrice;
        }

        /// <summary>
        /// Virtual so a subclass can supply passes another way. Returns an empty list when the
        /// basket has no items or the customer uid is 0.
        /// </summary>
        public virtual IList<PassProduct> getAvailablePassProducts(DiscountContext context)
        {
            List<PassProduct> finalPassProducts = new List<PassProduct>();
            if (context.Basket.BasketItems.Count == 0 || context.Customer.Uid == 0)
            {
                return finalPassProducts;
            }
            IList<PassProduct> passProducts = DataProviderManager.DataProvider.getPassProducts(context.Customer.Uid, context.UserId);
            // This changes AvailableTimes on the fetched pass objects themselves.
            validatePassProductsAvailableTimes(passProducts, context.Customer.CustomerPassProductUsages);
            finalPassProducts.AddRange(passProducts);
            // Without auto matching, only the passes named in ExpectedCustomerPassProductUids
            // stay; removal runs from the end so the indexes still to be checked don't move.
            if (!context.PassProductShallAutoMatch)
            {
                for (int i = finalPassProducts.Count - 1; i >= 0; i--)
                {
                    //排除 ExpectedPassProductUids
                    if (!context.ExpectedCustomerPassProductUids.Contains(finalPassProducts[i].CustomerPassProductUid))
                    {
                        finalPassProducts.RemoveAt(i);
                    }
                }
            }
            //根据 context.ExpectedCustomerPassProductUids 排优先级
            finalPassProducts.Sort(new PassProductComparator(context, finalPassProducts));
            return finalPassProducts;
        }

        /// <summary>
        /// For each usage record, every pass with the same customer pass uid is capped. A canUse of
        /// 0 leaves it no uses; otherwise its uses cannot exceed usageLimitTimes minus
        /// useTimesFromCountStartTime, so 8 available with a limit of 5 and 3 used gives 2. A null
        /// usage list changes nothing.
        /// </summary>
        private void validatePassProductsAvailableTimes(IList<PassProduct> lstPassProduct, IEnumerable<cn.dalrerio.peltalin.checkout.vo.CustomerPassProductUsage> customerPassProductUsages)
        {
            if (customerPassProductUsages == null)
            {
                return;
            }
            foreach (cn.dalrerio.peltalin.checkout.vo.CustomerPassProductUsage customerPassProductUsage in customerPassProductUsages)
            {
                foreach (PassProduct passProduct in lstPassProduct)
                {
                    if (passProduct.CustomerPassProductUid != customerPassProductUsage.customerPassproductUid)
                    {
                        continue;
                    }
                    if (customerPassProductUsage.canUse == 0)
                    {
                        passProduct.AvailableTimes = 0;
                    }
                    else
                    {
                        passProduct.AvailableTimes = Math.Min(passProduct.AvailableTimes,
                            customerPassProductUsage.usageLimitTimes - customerPassProductUsage.useTimesFromCountStartTime);
                    }
                }
            }
        }

        /// <summary>
        /// Orders passes by their position in ExpectedCustomerPassProductUids, puts unlisted passes
        /// after all listed ones, and breaks ties by their position before sorting.
        /// </summary>
        private class PassProductComparator : IComparer<PassProduct>
        {
            private DiscountContext context;
            private Dictionary<PassProduct, int> passProductDict;

            public PassProductComparator(DiscountContext context, IList<PassProduct> finalPassProducts)
            {
                this.context = context;
                // Each pass's fetched index is kept because List.Sort is not stable; comparing
                // these indexes keeps the fetched order among equal weights.
                passProductDict = new Dictionary<PassProduct, int>(finalPassProducts.Count);
                for (int i = 0; i < finalPassProducts.Count; i++)
                {
                    passProductDict[finalPassProducts[i]] = i;
                }
            }

            public virtual int Compare(PassProduct l, PassProduct r)
            {
                List<long> expectedCustomerPassProductUids = context.ExpectedCustomerPassProductUids;
                int lWeight = getWeight(expectedCustomerPassProductUids, l);
                int rWeight = getWeight(expectedCustomerPassProductUids, r);
                int result = lWeight - rWeight;
                if (result == 0)
                {
                    result = passProductDict[l] - passProductDict[r];
                }
                return result;
            }

            /// <summary>
            /// The weight is the uid's index in the expected list, or the list's count when the uid
            /// is absent. Example: with expected [B, A], B weighs 0, A weighs 1 and any other pass
            /// weighs 2.
            /// </summary>
            private int getWeight(IList<long> expectedCustomerPassProductUids, PassProduct passProduct)
            {
                long customerPassProductUid = passProduct.CustomerPassProductUid;
                if (expectedCustomerPassProductUids.Contains(customerPassProductUid))
                {
                    return expectedCustomerPassProductUids.IndexOf(customerPassProductUid);
                }
                else
                {
                    int weight = expectedCustomerPassProductUids.Count;
                    return weight;
                }
            }
        }
    }
}
