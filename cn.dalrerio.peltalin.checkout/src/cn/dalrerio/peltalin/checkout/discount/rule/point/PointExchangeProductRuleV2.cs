/*
 * Applies a customer-points exchange discount: the customer's point balance is spent to make whole
 * units of matching basket products free, always taking the highest-priced affordable batch first.
 * calculate checks customer, flags and the point rule, then loads the exchangeable products for
 * the basket's products and fills in default point costs. It then loops: it drops products the
 * remaining balance cannot pay for, lets chooseCustomerPointExchangeProduct build one
 * ToExchangeItem per product and pick the top one by price, and lets doExchange split those units
 * off into discount composites. The balance and the working basket list shrink each round until
 * nothing fits.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount.rule.point
{
    public class PointExchangeProductRuleV2 : SingleDiscountRule, DiscountRule
    {

        public PointExchangeProductRuleV2()
        {
            // Building an instance is enough to register it with the shared DiscountRegistrator
            // singleton.
            DiscountRegistrator.Instance.addRule(this);
        }

        public DiscountModelType getDiscountModelType()
        {
            return DiscountModelType.CUSTOMER_POINT_EXCHANGE_PRODUCT;
        }

        public DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context)
        {
            // A group holding only this rule's model type, used here so the rule filter can decide
            // which basket items may take this discount.
            DiscountModel discountModel = new DiscountModel(getDiscountModelType());
            DiscountCompositeGroup discountCompositeGroup = new DiscountCompositeGroup(discountModel);
            return discountCompositeGroup;
        }

        /// <summary>
        /// 
        /// 顾客积分兑换商品
        /// 
        /// 规则：兑换价按高到低顺序兑换，折扣金额=兑换价
        /// 
        /// </summary>
        public bool calculate(DiscountContext context, DiscountResult result, bool doCal = true)
        {
            // Every early false return below leaves result untouched.
            if (!context.ApplyCustomerPoint)
            {
                return false;
            }
            if (context.ApplyPointExchangeProductAndMoneyRule)
            {//计算了特权卡兑换商品和金额优惠
                return false;
            }

            decimal? customerPoint = context.Customer.Point;
            // A null or zero-or-negative balance can pay for nothing, so the rule does not apply.
            if (!customerPoint.HasValue || customerPoint.Value.CompareTo(decimal.Zero) <= 0)
            {//customerPoint可能为0
                return false;
            }

            // This list is the working set for the loop; doExchange removes split-off lines from
            // it, so later rounds only see units not yet exchanged.
            IList<BasketItem> basketItems = context.HandlerContext.RuleFilter.basketItemsEnjoyDiscountModel(result.DiscountBasketItems, initDiscountCompositeGroup(context));

            if (basketItems == null || basketItems.Count == 0)
            {
                return false;
            }

            //查询积分规则
            CustomerPointRule customerPointRule = DataProviderManager.DataProvider.getCustomerPointRule(context.UserId);
            if (customerPointRule == null)
            {
                return false;
            }

            // Only a rule with EnablePointExchange equal to 1 and the product-exchange type is
            // used; any other combination ends here.
            if (customerPointRule.EnablePointExchange != 1 || customerPointRule.PointExchangeType != PointExchangeType.POINT_EXCHANGE_PRODUCT)
            {
                return false;
            }

            //获取可兑换商品列表
            IList<CustomerPointExchangeProduct> customerPointExchangeProducts = DataProviderManager.DataProvider.getCustomerPointExchangeProducts(customerPointRule.Uid, BasketItemUtil.getProductUids(basketItems), context.UserId);

            if (customerPointExchangeProducts.Count <= 0)
            {
                return false;
            }

            //设置默认积点兑换基础商品数为：产品规则配置的兑换商品积点数
            setDefaultPointToExchangeOneProduct(customerPointExchangeProducts, customerPointRule.PointExchangeOneProduct);

            // Set once any round finds something to exchange, so a later round that finds nothing
            // still reports that the rule applied.
            bool ruleApply = false;
            while (true)
            {
                //去掉兑换品积点大于顾客可用积点的兑换品
                removeOutNotMatchCustomerPointExchangeProducts(customerPointExchangeProducts, customerPoint);

                if (customerPointExchangeProducts.Count == 0)
                {
                    return ruleApply;
                }
                //选择可兑换购物车商品
                ToExchangeItem toExchangeItem = chooseCustomerPointExchangeProduct(customerPointExchangeProducts, basketItems, customerPoint);
                if (toExchangeItem == null)
                {
                    return ruleApply;
                }

                ruleApply = true;

                // In trial mode the first affordable candidate is enough to answer true, and
                // neither result nor the basket list is changed.
                if (!doCal)
                {//试算
                    return true;
                }

                //兑换
                doExchange(toExchangeItem, basketItems, result);

                // The next round's removal uses this reduced balance; with 500 points and a first
                // exchange needing 300, only products costing at most 200 per unit remain
                // eligible.
                customerPoint = customerPoint - toExchangeItem.NeedCustomerPoint;
            }

     
        }






        //==========================================工具==========================================

        /// <summary>
        ///  兑换
        /// </summary>
        private void doExchange(ToExchangeItem toExchangeItem, IList<BasketItem> basketItems, DiscountResult result)
        {
            // The times are built up in steps of one in chooseCustomerPointExchangeProduct, so the
            // cast loses nothing there.
            int canBeExchangeTimes = (int)toExchangeItem.CanBeExchangeTimes.Value;
            if (canBeExchangeTimes <= 0)
            {
                return;
            }
            // Per-unit point cost, for example 200 points over 2 exchanges gives 100, later
            // multiplied by each composite's quantity.
            decimal? needCustomerPointSingleTimes = toExchangeItem.NeedCustomerPoint / canBeExchangeTimes;
            CustomerPointExchangeProduct customerPointExchangeProduct = toExchangeItem.CustomerPointExchangeProduct;

            // One group per exchange call, shared by every composite made here, so addUseCount
            // totals the units across all matching lines.
            DiscountModel discountModel = new DiscountModel(this.getDiscountModelType());
            DiscountCompositeGroup discountCompositeGroup = new DiscountCompositeGroup(discountModel);
            //具体可兑换产品
            for (int i = basketItems.Count - 1; i >= 0; i--)
            {
                BasketItem basketItem = basketItems[i];
                if (basketItem.ProductUid != toExchangeItem.productUid)
                {
                    continue;
                }

                // Takes what this line can give; with 3 exchanges left and a line of quantity 2,
                // useCount is 2 and 1 remains for the next matching line.
                int useCount = Math.Min(canBeExchangeTimes, (int)basketItem.Quantity.Value);
                discountCompositeGroup.addUseCount(useCount);
                decimal? priceSingle = basketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
                decimal? discountMoney = NumberUtil.getMoneyAfterRound(priceSingle * useCount);
                // The line returned by the split is removed from the working list so it cannot be
                // exchanged again in a later round.
                BasketItem splitedBasketItem = BasketItemUtil.splitBasketItem(result, basketItem, useCount);
                basketItems.Remove(splitedBasketItem);

                //明细
                DiscountComposite discountComposite = new DiscountComposite(discountCompositeGroup, splitedBasketItem);
                discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                discountComposite.CalculateType = CalculateType.Discount;
                discountComposite.DiscountType = DiscountType.CUSTOMER_POINT_EXCHANGE_PRODUCT_DISCOUNT;
                discountComposite.Quantity = useCount;
                discountComposite.DiscountPrice = priceSingle;
                // Discount is zero, while DiscountPrice and CredentialPrice equal the unit value,
                // so the whole value of the exchanged units becomes the discount money.
                discountComposite.Discount = decimal.Zero;
                discountComposite.DiscountMoney = discountMoney;

                discountComposite.CredentialPrice = priceSingle;
                discountComposite.CredentialMoney = discountMoney;

                // Points charged to this composite, rounded by NumberUtil; with 100 points per
                // unit and quantity 2 this is 200.
                discountComposite.CustomerPoint = NumberUtil.getPointAfterRound(needCustomerPointSingleTimes * discountComposite.Quantity);
                splitedBasketItem.addDiscountComposite(discountComposite);

                canBeExchangeTimes -= useCount;
                // Stops once the planned number of exchanges has been placed, even if more
                // matching lines follow.
                if (canBeExchangeTimes <= 0)
                {
                    break;
                }
            }

        }

        /// <summary>
        /// 选择可兑换购物车商品
        /// </summary>
        private ToExchangeItem chooseCustomerPointExchangeProduct(IList<CustomerPointExchangeProduct> customerPointExchangeProducts, IList<BasketItem> basketItems, decimal? customerPoint)
        {
            // Keyed by product uid, so several basket lines of the same product add to one plan
            // instead of competing.
            IDictionary<long?, ToExchangeItem> toExchangeDictByProduct = new Dictionary<long?, ToExchangeItem>();
            foreach (CustomerPointExchangeProduct customerPointExchangeProduct in customerPointExchangeProducts)
            {
                foreach (BasketItem basketItem in basketItems)
                {
                    if (customerPointExchangeProduct.ProductUid != basketItem.ProductUid)
                    {
                        continue;
                    }

                    // Lines with less than one unit cannot give a whole exchange and are skipped.
                    if (basketItem.Quantity.Value.CompareTo(decimal.One) < 0)
                    {
                        continue;
                    }

                    if (!toExchangeDictByProduct.ContainsKey(basketItem.ProductUid))
                    {
                        // The plan keeps the exchange product that first matched this uid; later
                        // matches only extend its counts.
                        toExchangeDictByProduct[basketItem.ProductUid] = new ToExchangeItem(this, basketItem.ProductUid, decimal.Zero, decimal.Zero, decimal.Zero, customerPointExchangeProduct);
                    }

                    ToExchangeItem toExchangeItem = toExchangeDictByProduct[basketItem.ProductUid];
                    decimal? loopTimes = decimal.One;
                    // Tries one more unit per pass up to the line's quantity; with 250 points, 100
                    // per unit and quantity 3, passes 1 and 2 fit (100, 200) and pass 3 (300) does
                    // not, so the plan ends at 2 units, 200 points.
                    while (basketItem.Quantity.GetValueOrDefault().CompareTo(loopTimes) >= 0)
                    {
                        decimal? itemCanBeExchangeTimes = toExchangeItem.CanBeExchangeTimes + decimal.One;
                        decimal? itemNeedCustomerPoint = customerPointExchangeProduct.PointExchangeOneProduct * itemCanBeExchangeTimes;
                        // The counts are only updated when the balance covers the whole total so
                        // far, so a plan never exceeds the current balance.
                        if (customerPoint.GetValueOrDefault().CompareTo(itemNeedCustomerPoint) >= 0)
                        {
                            // Price is this line's value times the total count, which is what the
                            // descending sort ranks by.
                            toExchangeItem.CanBeExchangePrice = basketItem.getTotalPrice(DiscountMode.Enjoy_Promotion) * itemCanBeExchangeTimes;
                            toExchangeItem.CanBeExchangeTimes = itemCanBeExchangeTimes;
                            toExchangeItem.NeedCustomerPoint = itemNeedCustomerPoint;
                        }
                        loopTimes = loopTimes + decimal.One;
                    }

                }
            }

            // Empty when no remaining exchange product matches a basket line with at least one
            // unit, which ends the loop in calculate.
            if (toExchangeDictByProduct.Count == 0)
            {
                return null;
            }

            // Only the highest-priced plan is returned; other products are reconsidered in the
            // next round with the reduced balance.
            List<ToExchangeItem> toExchangeItemlist = new List<ToExchangeItem>(toExchangeDictByProduct.Values);
            sortByToCanBeExchangePriceDesc(toExchangeItemlist);
            return toExchangeItemlist[0];
        }

        /// <summary>
        /// 设置商品默认积点兑换基础商品数
        /// </summary>
        private void setDefaultPointToExchangeOneProduct(IList<CustomerPointExchangeProduct> customerPointExchangeProducts, decimal? defaultPoint)
        {
            for (int i = customerPointExchangeProducts.Count - 1; i >= 0; i--)
            {
                CustomerPointExchangeProduct customerPointExchangeProduct = customerPointExchangeProducts[i];
                // A per-product cost that is missing or zero falls back to the rule's
                // PointExchangeOneProduct; this changes the objects returned by the data provider.
                if (!customerPointExchangeProduct.PointExchangeOneProduct.HasValue || decimal.Zero.CompareTo(customerPointExchangeProduct.PointExchangeOneProduct) == 0)
                {
                    customerPointExchangeProduct.PointExchangeOneProduct = defaultPoint;
                }
            }
        }

        /// <summary>
        /// 去掉超出顾客积点的兑换品
        /// </summary>
        private void removeOutNotMatchCustomerPointExchangeProducts(IList<CustomerPointExchangeProduct> customerPointExchangeProducts, decimal? customerPoint)
        {
            for (int i = customerPointExchangeProducts.Count - 1; i >= 0; i--)
            {
                CustomerPointExchangeProduct customerPointExchangeProduct = customerPointExchangeProducts[i];
                // Removes entries with a non-positive product uid, a missing or non-positive
                // per-unit cost, or a per-unit cost above the current balance, because such
                // products cannot yield even one exchange.
                if (customerPointExchangeProducts == null || customerPointExchangeProduct.ProductUid <= 0 || !customerPointExchangeProduct.PointExchangeOneProduct.HasValue || decimal.Zero.CompareTo(customerPointExchangeProduct.PointExchangeOneProduct) >= 0 || customerPointExchangeProduct.PointExchangeOneProduct.GetValueOrDefault().CompareTo(customerPoint) > 0)
                {
                    customerPointExchangeProducts.RemoveAt(i);
                }
            }
        }

        private void sortByToCanBeExchangePriceDesc(List<ToExchangeItem> toExchangeItemlist)
        {
            // The comparator is given the list so ties can fall back to each item's position
            // before sorting.
            toExchangeItemlist.Sort(new ToExchangeItemPriceDescComparator(this, toExchangeItemlist));
        }

        /// <summary>
        /// Orders plans by exchangeable price, highest first, with equal prices kept in their
        /// original list order.
        /// </summary>
        private class ToExchangeItemPriceDescComparator : IComparer<ToExchangeItem>
        {
            private readonly PointExchangeProductRuleV2 outerInstance;

            private Dictionary<ToExchangeItem, int> toExchangeItemDict;

            public ToExchangeItemPriceDescComparator(PointExchangeProductRuleV2 outerInstance, List<ToExchangeItem> toExchangeItemlist)
            {
                this.outerInstance = outerInstance;
                toExchangeItemDict = new Dictionary<ToExchangeItem, int>(toExchangeItemlist.Count);
                for (int i = 0; i < toExchangeItemlist.Count; i++)
                {
                    toExchangeItemDict[toExchangeItemlist[i]] = i;
                }
            }

            public virtual int Compare(ToExchangeItem item1, ToExchangeItem item2)
            {
                // Comparing item2 against item1 reverses the natural order, putting the larger
                // price first.
                int r = item2.canBeExchangePrice.Value.CompareTo(item1.canBeExchangePrice);
                if (r == 0)
                {//保证 item1>item2，如果item1,item2相等，输出其在集合中的顺序；保证和o1,o2的顺序一致
                    // List.Sort is not stable, so the index difference keeps equal-priced plans in
                    // their original order and makes the choice repeatable.
                    r = toExchangeItemDict[item1] - toExchangeItemDict[item2];
                }
                return r;
            }

        }

        /// <summary>
        /// Plan for one product: how many units the current balance can exchange, the points needed
        /// and the total value of those units.
        /// </summary>
        private class ToExchangeItem
        {
            private readonly PointExchangeProductRuleV2 outerInstance;

            internal long productUid;
            internal decimal? canBeExchangePrice;
            /// <summary>
            /// Whole count of planned exchanges, starting at zero and raised by one per affordable
            /// unit.
            /// </summary>
            internal decimal? canBeExchangeTimes;
            /// <summary>
            /// Total points for all planned exchanges, equal to the per-unit cost times
            /// canBeExchangeTimes.
            /// </summary>
            internal decimal? needCustomerPoint;
            internal CustomerPointExchangeProduct customerPointExchangeProduct;

            public ToExchangeItem(PointExchangeProductRuleV2 outerInstance, long productUid, decimal? canBeExchangePrice,
                decimal? canBeExchangeTimes, decimal? needCustomerPoint,
                CustomerPointExchangeProduct customerPointExchangeProduct)
            {
                this.outerInstance = outerInstance;
                this.productUid = productUid;
                this.canBeExchangePrice = canBeExchangePrice;
                this.canBeExchangeTimes = canBeExchangeTimes;
                this.needCustomerPoint = needCustomerPoint;
                this.customerPointExchangeProduct = customerPointExchangeProduct;
            }

            public virtual long ProductUid
            {
                get
                {
                    return productUid;
                }
            }

            /// <summary>
            /// Write-only; the comparator reads the canBeExchangePrice field directly.
            /// </summary>
            public virtual decimal? CanBeExchangePrice
            {
                set
                {
                    this.canBeExchangePrice = value;
                }
            }

            public virtual decimal? CanBeExchangeTimes
            {
                get
                {
                    return this.canBeExchangeTimes;
                }
                set
                {
                    this.canBeExchangeTimes = value;
                }
            }

            public virtual decimal? NeedCustomerPoint
            {
                get
                {
                    return needCustomerPoint;
                }
                set
                {
                    this.needCustomerPoint = value;
                }
            }

            public virtual CustomerPointExchangeProduct CustomerPointExchangeProduct
            {
                get
                {
                    return customerPointExchangeProduct;
                }
            }

        }

    }
}
