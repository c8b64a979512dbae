/*
 * Spreads one order-level amount for each additional rate item across the result's basket items.
 * calculate tries every AdditionalRatePriceItem, and tryHandleDiscount turns a non-zero rate into
 * minus that percentage of the result's total money. That amount is then shared among items by
 * their money, and the item that completes the total takes the remainder. The first addDiscount
 * overload splits an item's share between its no-promotion and promotion money, and the second
 * records each part as a money composite.
 */
using cn.dalrerio.peltalin.checkout.discount.rule;
using cn.dalrerio.peltalin.checkout.vo;
using System;
using cn.dalrerio.peltalin.checkout.util;

namespace cn.dalrerio.peltalin.checkout.discount.rule
{
    /// <summary>
    /// 按比例计算整单优惠，优惠金额按各 basketItem的金额分摊
    /// 每个商品的优惠金额，不整除时尾数误差。将误差由最后一个 basketItem的优惠金额补齐
    /// </summary>
    public class PaymentDiscountRule : SingleDiscountRule, DiscountRule
    {
        public PaymentDiscountRule()
        {
            DiscountRegistrator.Instance.addRule(this);
        }

        public DiscountModelType getDiscountModelType()
        {
            return DiscountModelType.PAYMENT_DISCOUNT;
        }

        public DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context, DiscountResult result)
        {
            DiscountModel discountModel = new DiscountModel(getDiscountModelType());
            DiscountCompositeGroup pmtCompGroup = new DiscountCompositeGroup(discountModel);
            return pmtCompGroup;
        }

        /// <summary>
        /// With doCal false the loop stops at the first rate item that could apply, and
        /// tryHandleDiscount returns before building anything.
        /// </summary>
        public virtual bool calculate(DiscountContext context, DiscountResult result, bool doCal=true)
        {
            if (context.AdditionalRatePriceItems == null || context.AdditionalRatePriceItems.Count == 0)
            {
                return false;
            }
            bool ret = false;
            foreach (AdditionalRatePriceItem item in context.AdditionalRatePriceItems)
            {
                if (tryHandleDiscount(context, result, item, doCal))
                {
                    ret = true;
                    if(!doCal)
                    {
                        break;
                    }
                }
            }
            return ret;
        }

        private bool tryHandleDiscount(DiscountContext context, DiscountResult result, AdditionalRatePriceItem additionalItem, bool doCal)
        {
            if (additionalItem.Rate == null || additionalItem.Rate == 0)
            {
                return false;
            }
            // This is the total money of all items regardless of mode; a zero total leaves nothing
            // to share, so the rate item is reported as not applying.
            decimal totalMoney = (decimal)result.getTotalMoney(null);
            if (totalMoney == decimal.Zero)
            {
                return false;
            }
            if (!doCal)
            {
                return true;
            }
            // Each rate item gets its own composite group, keyed by the item's name and counted as
            // one use.
            DiscountCompositeGroup discountComositeGrp = initDiscountCompositeGroup(context, result);
            discountComositeGrp.DiscountModel.ModelKey = additionalItem.Name;
            discountComositeGrp.addUseCount(1);

            // The sign is negated, so a positive Rate yields a negative amount: 5 percent of
            // 200.00 gives -10.00, which the composites record as DiscountMoney.
            decimal discountMoney = decimal.MinusOne * totalMoney * additionalItem.Rate.Value / 100;
            discountMoney = NumberUtil.getMoneyAfterRound(discountMoney).Value;
            decimal allocatedDiscountMoney = decimal.Zero;
            decimal basketItemTotalMoney = decimal.Zero;
            foreach (BasketItem basketItem in result.DiscountBasketItems)
            {
                decimal itemTotalMoney = (decimal)basketItem.getTotalMoney(null);
                // Items with no money take no share and do not advance the running sum.
                if (itemTotalMoney == decimal.Zero)
                {
                    continue;
                }
                decimal itemDiscountMoney = decimal.Zero;
                basketItemTotalMoney += itemTotalMoney;
                // The item that brings the running sum exactly to the total takes whatever is
                // left. If amounts round to cents, -10.00 over three items of 100.00 gives -3.33,
                // -3.33 and -3.34. If the running sum never equals the total, no item takes the
                // remainder.
                if (basketItemTotalMoney.CompareTo(totalMoney) == 0)
                {
                    itemDiscountMoney = discountMoney - allocatedDiscountMoney;
                }
                else
                {
                    itemDiscountMoney = NumberUtil.getMoneyAfterRound(discountMoney * itemTotalMoney / totalMoney).Value;
                }
                allocatedDiscountMoney += itemDiscountMoney;
                addDiscount(discountComositeGrp, basketItem, itemDiscountMoney);
            }
            return true;
        }
        /// <summary>
        /// Shares the item's amount by mode in proportion to money: a share of -10.00 on 100.00, of
        /// which 40.00 does not enjoy promotions, puts -4.00 there and the remaining -6.00 on the
        /// promotion part. No no-promotion composite is made when that money is zero, and no
        /// promotion composite is made when nothing is left for it.
        /// </summary>
        private void addDiscount(DiscountCompositeGroup discountCompositeGroup, BasketItem basketItem, decimal discountMoney)
        {
            decimal credentialMoney = basketItem.getTotalMoney(null).Value;
            decimal noPmtCredentialMoney = (decimal)basketItem.getTotalMoney(DiscountMode.No_Enjoy_Promotion);
            if (noPmtCredentialMoney != decimal.Zero)
            {
                decimal noPmtDiscountMoney = NumberUtil.getMoneyAfterRound(discountMoney * noPmtCredentialMoney / credentialMoney).Value;
                discountMoney -= noPmtDiscountMoney;
                addDiscount(discountCompositeGroup, basketItem, noPmtDiscountMoney, DiscountMode.No_Enjoy_Promotion);
            }
            if (discountMoney != decimal.Zero)
            {
                addDiscount(discountCompositeGroup, basketItem, discountMoney, DiscountMode.Enjoy_Promotion);
            }
        }
        /// <summary>
        /// Records one part as a Money composite on the item, with the credential price and money
        /// taken for the given mode.
        /// </summary>
        private void addDiscount(DiscountCompositeGroup discountCompositeGroup, BasketItem basketItem, decimal itemDiscountMoney, DiscountMode discountMode)
        {
            decimal credentialMoney = basketItem.getTotalMoney(discountMode).Value;
            decimal credentialPrice = basketItem.getTotalPrice(discountMode).Value;
            decimal itemQuantity = basketItem.Quantity.Value;

            // The amount still payable after the discount, used to derive the rate in percent kept
            // on the composite, as elsewhere: 100.00 with a share of -10.00 gives 110.
            decimal payableMoney = credentialMoney - itemDiscountMoney;//上一次优惠后剩余需要支付的费用
            decimal discount = NumberUtil.getRateAfterRound(payableMoney / credentialMoney * 100).Value;
            // The per-unit amount is the part divided by the whole item quantity, rounded as a
            // price.
            decimal discountPrice = NumberUtil.getPriceAfterRound(itemDiscountMoney / itemQuantity).Value;
            DiscountComposite discountComposite = new DiscountComposite(discountCompositeGroup, basketItem);
            discountComposite.DiscountType = DiscountType.ENTIRE_DISCOUNT;
            discountComposite.CalculateType = CalculateType.Money;
            discountComposite.DiscountMode = discountMode;
            discountComposite.Quantity = itemQuantity;
            discountComposite.Discount = discount;
            discountComposite.DiscountPrice = discountPrice;
            discountComposite.DiscountMoney = itemDiscountMoney;
            discountComposite.CredentialPrice = credentialPrice;
            discountComposite.CredentialMoney = credentialMoney;
            basketItem.addDiscountComposite(discountComposite);
        }
    }
}
