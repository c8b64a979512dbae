/*
 * Lets a customer exchange points plus a cash amount for basket items. calculate goes on only if
 * the context allows points and this rule, the customer has a positive point balance, the filter
 * yields eligible items, and the data provider returns exchange rules for the user. Each rule that
 * is in its date range and fits the customer's category is matched against expected goods. For
 * each matched item whose full point cost fits the remaining balance, doBasketItemDiscounts finds
 * and splits available lines of the same product, and buildBasketItemDiscountComposite attaches a
 * money composite and a point composite. The point balance and the availableBasketItems list carry
 * over from one rule to the next.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount.rule.point
{
    public class PointExchangeProductAndMoneyRule : SingleDiscountRule, DiscountRule
    {
        public PointExchangeProductAndMoneyRule()
        {
            // Every construction registers the new instance with the shared registrator.
            DiscountRegistrator.Instance.addRule(this);
        }

        public DiscountModelType getDiscountModelType()
        {
            return DiscountModelType.CUSTOMER_POINT_EXCHANGE_PRODUCT_AND_MONEY;
        }

        public DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context)
        {
            DiscountModel discountModel = new DiscountModel(getDiscountModelType());
            DiscountCompositeGroup discountCompositeGroup = new DiscountCompositeGroup(discountModel);
            return discountCompositeGroup;
        }

        public bool calculate(DiscountContext context, DiscountResult result, bool doCal = true)
        {
            // Both the general point switch and this rule's own switch must be on.
            if (!context.ApplyCustomerPoint)
            {
                return false;
            }

            if (!context.ApplyPointExchangeProductAndMoneyRule)
            {
                return false;
            }

            decimal? customerTotalPoint = context.Customer.Point;
            // A missing, zero or negative point balance ends the rule with false.
            if (!(customerTotalPoint.HasValue && customerTotalPoint.Value.CompareTo(decimal.Zero) > 0))
            {
                return false;
            }

            IList<BasketItem> availableBasketItems = context.HandlerContext.RuleFilter
                .basketItemsEnjoyDiscountModel(result.DiscountBasketItems,
                    initDiscountCompositeGroup(context));
            if (availableBasketItems == null || availableBasketItems.Count == 0)
            {
                return false;
            }

            IList<CustomerPointExchangeProductAndMoney>
                customerPointExchangeProductAndMonies = DataProviderManager.DataProvider
                    .getCustomerPointExchangeProductAndMoney(context.UserId);
            if (customerPointExchangeProductAndMonies == null || customerPointExchangeProductAndMonies.Count == 0)
            {
                return false;
            }

            bool toReturn = false;

            foreach (
                CustomerPointExchangeProductAndMoney exchangeRule in customerPointExchangeProductAndMonies)
            {
                // Begin and end times are read with .Value, so both must be set; a rule applies
                // when Begin <= DiscountDate <= End, with both ends inclusive.
                if (exchangeRule.BeginDateTime.Value.CompareTo(context.DiscountDate) > 0)
                {
                    continue;
                }

                if (exchangeRule.EndDateTime.Value.CompareTo(context.DiscountDate) < 0)
                {
                    continue;
                }

                // A null or empty category list lets every customer category through.
                if (exchangeRule.CustomerCategoryUids != null && exchangeRule.CustomerCategoryUids.Count > 0
                    && !exchangeRule.CustomerCategoryUids.Contains(context.Customer.CustomerCategoryUid))
                {
                    continue;
                }

                // A null match means this rule has no expected goods among the available items, so
                // the rule is skipped.
                ExpectedMatchedRuleItem expectedMatchedRuleItem = context.ExpectedRule
                    .matchExpectedMatchGoodsType(true, getDiscountModelType(), exchangeRule.PointExchangeRuleUid,
                        availableBasketItems, result.getExpectedMatchedRuleItemCount());
                if (expectedMatchedRuleItem == null)
                {
                    continue;
                }

                toReturn = true;

                // The result turns true as soon as a rule matches, before any point check, so a
                // check-only call answers from the first matching rule.
                if (!doCal)
                {
                    return true;
                }

                // Each exchange rule gets its own group, tagged with the rule's uid and counted as
                // one use with one expected item.
                DiscountCompositeGroup discountCompositeGroup = initDiscountCompositeGroup(context);
                discountCompositeGroup.DiscountModel.PromotionRuleConfiguration.CustomerPointExchangeRule.Uid =
                    exchangeRule.PointExchangeRuleUid;
                discountCompositeGroup.addUseCount(1);
                discountCompositeGroup.addExpectedRuleItem(new ExpectedMatchedRuleItem(
                    expectedMatchedRuleItem.ExpectedRuleItem, 1));

                // The loop works on the list returned by BasketItemUtil.deepcopy of the matched
                // items, while the lines to split come from availableBasketItems.
                IList<BasketItem> basketItemsToExchange = BasketItemUtil.deepcopy(expectedMatchedRuleItem
                    .ExpectedRuleItem.BasketItems);

                foreach (BasketItem basketItem in basketItemsToExchange)
                {
                    // The point cost of all wanted units is checked against the balance left after
                    // points spent by earlier items and rules.
                    decimal? requiredPoint = exchangeRule.RequirePoint.Value * basketItem.Quantity;
                    // An item is taken whole or not at all. Example: with RequirePoint 100 and
                    // quantity 3 the cost is 300; a balance of 250 skips the item, while a balance
                    // of 500 exchanges it and leaves 200.
                    if (requiredPoint.GetValueOrDefault().CompareTo(customerTotalPoint) > 0)
                    {
                        continue;
                    }

                    doBasketItemDiscounts(basketItem, exchangeRule, result, availableBasketItems, discountCompositeGroup);
                    // The full required points are deducted even if fewer units were found among
                    // the available lines.
                    customerTotalPoint = customerTotalPoint - requiredPoint.GetValueOrDefault();
                }
            }

            return toReturn;
        }

        private void doBasketItemDiscounts(BasketItem basketItemToExchange, CustomerPointExchangeProductAndMoney exchangeRule,
            DiscountResult discountResult, IList<BasketItem> availableBasketItems, DiscountCompositeGroup discountCompositeGroup)
        {
            // Tracks how many units of the wanted quantity are still to be covered by available
            // lines.
            decimal? quantityLeftToExchange = basketItemToExchange.Quantity;
            // Lines are scanned from last to first, and only lines with the same product uid are
            // used.
            for (int index = availableBasketItems.Count - 1; index >= 0; index--) 
            {
                BasketItem availableBasketItem = availableBasketItems[index];
                if (availableBasketItem.ProductUid != basketItemToExchange.ProductUid)
                {
                    continue;
                }

                BasketItem tempBasketItem = buildBasketItemDiscountComposite(availableBasketItem, quantityLeftToExchange, exchangeRule, discountResult, discountCompositeGroup);
                // The split line returned for this exchange is taken out of the shared list, so
                // later rules do not see it.
                availableBasketItems.Remove(tempBasketItem);

                quantityLeftToExchange = quantityLeftToExchange - tempBasketItem.Quantity;
                // The scan stops once the quantity is covered; if the lines run out first, the
                // remainder is not exchanged.
                if (quantityLeftToExchange <= 0)
                {
                    break;
                }
            }
        }

        private BasketItem buildBasketItemDiscountComposite(BasketItem basketItem,
            decimal? maxQuantity, CustomerPointExchangeProductAndMoney exchangeRule, DiscountResult discountResult, DiscountCompositeGroup discountCompositeGroup)
        {
            // The quantity is capped at this line's quantity, e.g. wanting 5 from a line of 2
            // splits off 2.
            if (maxQuantity > basketItem.Quantity)
            {
                maxQuantity = basketItem.Quantity;
            }
            BasketItem resultBasketItem = BasketItemUtil.splitBasketItem(discountResult, basketItem, maxQuantity);

            decimal? totalPrice = resultBasketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
            // Example: a unit price of 20 and quantity 2 give totalMoney 40; RequireMoney 5 gives
            // cashMoney 10, a rate of 25, DiscountMoney 30 and DiscountPrice 15.
            decimal? totalMoney = NumberUtil.getMoneyAfterRound(totalPrice * maxQuantity);
            decimal? cashMoney = NumberUtil.getMoneyAfterRound(exchangeRule.RequireMoney * maxQuantity);

            DiscountComposite moneyDiscountComposite = new DiscountComposite(discountCompositeGroup, resultBasketItem);
            moneyDiscountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
            moneyDiscountComposite.CalculateType = CalculateType.Money;
            moneyDiscountComposite.DiscountType = DiscountType.CUSTOMER_POINT_EXCHANGE_MONEY_DISCOUNT;
            moneyDiscountComposite.Quantity = maxQuantity;
            // A zero line total yields a rate of 100 instead of dividing by zero.
            moneyDiscountComposite.Discount = (totalMoney.GetValueOrDefault() != decimal.Zero) ? NumberUtil.getRateAfterRound(cashMoney/totalMoney*100) : 100;
            moneyDiscountComposite.DiscountMoney = totalMoney - cashMoney;
            moneyDiscountComposite.DiscountPrice = totalPrice - exchangeRule.RequireMoney;
            moneyDiscountComposite.CredentialPrice = totalPrice;
            moneyDiscountComposite.CredentialMoney = totalMoney;
            // The part of the line covered by points equals the money discount.
            moneyDiscountComposite.MoneyFromCustomerPoint = moneyDiscountComposite.DiscountMoney;
            resultBasketItem.addDiscountComposite(moneyDiscountComposite);

            // The second composite only records the points spent; it changes neither price nor
            // money.
            DiscountComposite pointDiscountComposite = new DiscountComposite(discountCompositeGroup, resultBasketItem);
            pointDiscountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
            pointDiscountComposite.CalculateType = CalculateType.Money;
            pointDiscountComposite.DiscountType = DiscountType.CUSTOMER_POINT_EXCHANGE_PRODUCT_DISCOUNT;
            pointDiscountComposite.Quantity = maxQuantity;
            pointDiscountComposite.Discount = 100;
            pointDiscountComposite.DiscountPrice = decimal.Zero;
            pointDiscountComposite.DiscountMoney = decimal.Zero;
            pointDiscountComposite.CredentialPrice = totalPrice;
            pointDiscountComposite.CredentialMoney = totalMoney;
            pointDiscountComposite.CustomerPoint = NumberUtil.getPointAfterRound(exchangeRule.RequirePoint * maxQuantity);
            resultBasketItem.addDiscountComposite(pointDiscountComposite);

            // The split line is returned so the caller can subtract its quantity and remove it
            // from the available lines.
            return resultBasketItem;
        }
    }
}
