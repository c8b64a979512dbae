/*
 * Applies the member discount to basket items and records the result on each item. calculate first
 * checks the customer and any expected-rule exclusion. It then builds a fresh composite group,
 * asks the context's rule filter for matching items, and walks them through enableCustomerDiscount
 * and doDiscount. doDiscount records a DiscountComposite priced either by a fixed member price or
 * by a percentage rate. When doCal is false, calculate only reports whether some item qualifies
 * and writes nothing.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount.rule
{
    /// <summary>
    /// 会员折扣
    /// </summary>
    public class CustomerDiscountRule : SingleDiscountRule, DiscountRule
    {
        /// <summary>
        /// Every construction registers the new instance with the shared registrator, so creating
        /// several instances registers several rules.
        /// </summary>
        public CustomerDiscountRule()
        {
            DiscountRegistrator.Instance.addRule(this);
        }

        public DiscountModelType getDiscountModelType()
        {
            return DiscountModelType.CUSTOMER_DISCOUNT;
        }

        /// <summary>
        /// A new model and group are built on each call, so no group state carries over between
        /// calculate runs.
        /// </summary>
        public DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context)
        {
            var discountModel = new DiscountModel(getDiscountModelType());
            var discountCompositeGroup = new DiscountCompositeGroup(discountModel);

            return discountCompositeGroup;
        }

        public bool calculate(DiscountContext context, DiscountResult result, bool doCal = true)
        {
            if (!isOpenCustomerDiscount(context, result)) {
                return false;
            }

            var discountCompositeGroup = initDiscountCompositeGroup(context);

            IList<BasketItem> matchedList = context.HandlerContext.RuleFilter.basketItemsEnjoyDiscountModel(
                result.DiscountBasketItems, discountCompositeGroup);
            // With no matched items the method returns before the use count is touched.
            if (matchedList.Count <= 0) {
                return false;
            }

            // The use count rises by one per calculate call, not per item, even if no matched item
            // later passes enableCustomerDiscount.
            discountCompositeGroup.addUseCount(1);

            bool hasDiscountComposite = false;
            // Items are walked from last to first; with doCal false the loop stops at the first
            // eligible item found from the end.
            for (int i = matchedList.Count - 1; i >= 0; i--) {
                BasketItem match = matchedList[i];
                if (!enableCustomerDiscount(context, match)) {
                    continue;
                }

                hasDiscountComposite = true;

                if (doCal) {
                    //创建折扣组合
                    doDiscount(result, match, discountCompositeGroup);
                }
                else {
                    break;
                }
            }

            return hasDiscountComposite;
        }

        public void doDiscount(DiscountResult result, BasketItem basketItem,
            DiscountCompositeGroup discountCompositeGroup)
        {
            var discountComposite = new DiscountComposite(discountCompositeGroup, basketItem);
            discountComposite.DiscountType = DiscountType.CUSTOMER_DISCOUNT;
            discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
            discountComposite.Quantity = basketItem.Quantity;

            // The member price takes precedence when both member price and member rate are open.
            // Example: price after discount 80, member price 60, quantity 2, money after discount
            // 160 gives DiscountPrice 20, Discount 75 and DiscountMoney 160 - 120 = 40.
            if (basketItem.isOpenCustomerPrice()) {
                discountComposite.CalculateType = CalculateType.Price;
                discountComposite.SubjectType = SubjectType.Goods;

                decimal? sellPriceAfterDiscount = basketItem.getSellPriceAfterDiscount();
                decimal? sellMoneyAfterDiscount = basketItem.getSellMoneyAfterDiscount();

                discountComposite.DiscountPrice = sellPriceAfterDiscount - basketItem.CustomerPrice;
                discountComposite.Discount =
                    NumberUtil.getRateAfterRound(basketItem.CustomerPrice/sellPriceAfterDiscount*100);
                discountComposite.DiscountMoney =
                    sellMoneyAfterDiscount - NumberUtil.getMoneyAfterRound(basketItem.CustomerPrice*discountComposite.Quantity);

                discountComposite.CredentialPrice = sellPriceAfterDiscount;
                discountComposite.CredentialMoney = sellMoneyAfterDiscount;
            }
            else {
                // Example: total price 50, member rate 90, quantity 3, total money 150 gives price
                // 45, money 135, DiscountPrice 5 and DiscountMoney 15; Discount keeps the rate as
                // the share paid.
                discountComposite.CalculateType = CalculateType.Discount;

                var priceTotal = basketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
                var moneyTotal = basketItem.getTotalMoney(DiscountMode.Enjoy_Promotion);
                var price = NumberUtil.getPriceAfterRound(priceTotal*basketItem.CustomerDiscount/100);
                var money = NumberUtil.getMoneyAfterRound(price * discountComposite.Quantity);

                discountComposite.Discount = basketItem.CustomerDiscount;
                discountComposite.DiscountPrice = priceTotal - price;
                discountComposite.DiscountMoney = moneyTotal - money;

                discountComposite.CredentialPrice = priceTotal;
                discountComposite.CredentialMoney = moneyTotal;
            }

            basketItem.addDiscountComposite(discountComposite);
        }

        /**
     * 检测是否能参与优惠
     * @param context
     * @param basketItem
     * @return
     */

        public bool enableCustomerDiscount(DiscountContext context, BasketItem basketItem)
        {

            if (!basketItem.isOpenCustomerDiscount() && !basketItem.isOpenCustomerPrice()) {
                return false;
            }

            // A null sell price counts as zero and excludes the item.
            if (basketItem.SellPrice.GetValueOrDefault() <= 0) {
                return false;
            }

            // In wholesale mode an item whose member price is above its sell price is skipped
            // rather than raised.
            if (context.SalesMode == SalesMode.wholesale) {
                if (basketItem.isOpenCustomerPrice()) {
                    if (basketItem.SellPrice < basketItem.CustomerPrice) {
                        return false;
                    }
                }
            }

            // The money checked here matches the branch doDiscount takes, so the totals it
            // subtracts from are positive.
            if (basketItem.isOpenCustomerPrice()) {
                if (basketItem.getSellMoneyAfterDiscount().GetValueOrDefault() <= 0) {
                    return false;
                }
            }
            else {
                if (basketItem.getTotalMoney(DiscountMode.Enjoy_Promotion).GetValueOrDefault() <= 0) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 校验是否开启会员折扣
        /// </summary>
        /// <param name="context"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool isOpenCustomerDiscount(DiscountContext context, DiscountResult result)
        {
            // A customer with a non-positive Uid or with discounts disabled gets no member
            // discount.
            if (context.Customer.Uid <= 0 || !context.Customer.EnableDiscount) {
                return false;
            }

            // Any non-null match for this model type excludes the whole rule.
            var matchedItem = context.ExpectedRule.matchExpectedMatchModelType(false, getDiscountModelType(), null);
            // 是否不参与手工折扣
            if (matchedItem != null) {
                return false;
            }

            return true;
        }
    }
}
