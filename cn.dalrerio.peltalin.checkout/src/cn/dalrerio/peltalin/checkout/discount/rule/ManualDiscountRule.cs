/*
 * Applies a per-item manual discount rate or manual price to basket items that the rule filter
 * admits for the manual-discount model. calculate builds a fresh composite group, asks the filter
 * for eligible items, counts one use of the group, then walks the items from last to first.
 * tryAddManualDiscount attaches a discount composite to each item that has a manual discount or
 * manual price open. When doCal is false, calculate only reports whether any item qualifies and
 * attaches nothing. Prices are taken after the promotions already applied to the item.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount.rule
{
    public class ManualDiscountRule : SingleDiscountRule, DiscountRule
    {
        public ManualDiscountRule()
        {
            // Every construction registers the new instance with the shared registrator, so each
            // instance adds one more registration.
            DiscountRegistrator.Instance.addRule(this);
        }

        public DiscountModelType getDiscountModelType()
        {
            return DiscountModelType.MANUAL_DISCOUNT;
        }

        public DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context)
        {
            DiscountModel discountModel = new DiscountModel(getDiscountModelType());
            DiscountCompositeGroup discountCompositeGroup = new DiscountCompositeGroup(discountModel);
            return discountCompositeGroup;
        }

        public virtual bool calculate(DiscountContext context, DiscountResult result, bool doCal = true)
        {
            // The group is built on each call, so its use count and model are not shared between
            // calls.
            DiscountCompositeGroup discountCompositeGroup = initDiscountCompositeGroup(context);
            IList<BasketItem> basketItems = context.HandlerContext.RuleFilter.basketItemsEnjoyDiscountModel(result
                .DiscountBasketItems, discountCompositeGroup);
            if (basketItems == null || basketItems.Count == 0)
            {
                return false;
            }

            discountCompositeGroup.addUseCount(1);

            bool toReturn = false;
            // Items are visited from last to first; in check-only mode the first qualifying item
            // found from the end ends the loop.
            for (int index = (basketItems.Count - 1); index >= 0; index--)
            {
                BasketItem basketItem = basketItems[index];
                if (tryAddManualDiscount(result, basketItem, discountCompositeGroup, doCal))
                {
                    toReturn = true;

                    // In check-only mode, one qualifying item is enough to answer true.
                    if (!doCal)
                    {
                        return true;
                    }
                }
            }

            return toReturn;
        }

        private bool tryAddManualDiscount(DiscountResult result, BasketItem basketItem, DiscountCompositeGroup
            discountCompositeGroup, bool doCal)
        {
            // Items with neither a manual discount nor a manual price are skipped and do not
            // affect the result.
            if (!(basketItem.isOpenManualDiscount() || basketItem.isOpenManualPrice()))
            {
                return false;
            }

            if (!doCal)
            {
                return true;
            }

            decimal? totalPriceAfterPriorizedDiscount = basketItem.getTotalPrice(DiscountMode
                .Enjoy_Promotion);
            decimal? totalMoneyAfterPriorizedDiscount = basketItem.getTotalMoney(DiscountMode
                .Enjoy_Promotion);

            decimal? price;
            decimal? discount;
            CalculateType calculateType;
            // When both flags are open, the manual discount rate takes precedence over the manual
            // price.
            if (basketItem.isOpenManualDiscount())
            {
                // Example: a price of 50 after promotions with ManualDiscount 80 gives 50 * 80 /
                // 100 = 40 before rounding; the rate 80 is kept as the discount.
                price = NumberUtil.getPriceAfterRound(totalPriceAfterPriorizedDiscount * basketItem
                    .ManualDiscount / new decimal(100));
                discount = basketItem.ManualDiscount;
                calculateType = CalculateType.Discount;
            }
            else
            {
                price = basketItem.ManualPrice;
                // The rate is derived back from the manual price, e.g. a manual price of 30 on 40
                // gives 30 / 40 * 100 = 75.
                discount = NumberUtil.getRateAfterRound(price / totalPriceAfterPriorizedDiscount
                                                        * new decimal(100));
                calculateType = CalculateType.Money;
            }

            // Example: a unit price of 40 and quantity 3 give money 120, so DiscountMoney is the
            // promoted line total minus 120.
            decimal? money = NumberUtil.getMoneyAfterRound(price * basketItem.Quantity);
            DiscountComposite itemDiscountComposite = new DiscountComposite(discountCompositeGroup,
                basketItem);
            itemDiscountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
            itemDiscountComposite.CalculateType = calculateType;
            itemDiscountComposite.DiscountType = DiscountType.ITEM_MANUAL_DISCOUNT;
            itemDiscountComposite.Quantity = basketItem.Quantity;
            itemDiscountComposite.Discount = discount;
            // DiscountPrice and DiscountMoney hold the reduction per unit and per line;
            // CredentialMoney keeps the line amount after the manual change, while CredentialPrice
            // keeps the unit price before it.
            itemDiscountComposite.DiscountPrice = totalPriceAfterPriorizedDiscount - price;
            itemDiscountComposite.DiscountMoney = totalMoneyAfterPriorizedDiscount - money;
            itemDiscountComposite.CredentialMoney = money;
            itemDiscountComposite.CredentialPrice = totalPriceAfterPriorizedDiscount;
            basketItem.addDiscountComposite(itemDiscountComposite);
            return true;
        }
    }
}
