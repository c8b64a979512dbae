/*
 * Works out a whole-order discount and spreads it across basket items as per-item
 * DiscountComposite records that share one DiscountCompositeGroup. calculate checks three
 * order-level switches, asks the rule filter for the items this rule may touch, and then picks one
 * path: a percentage discount, a discount spread by money toward a target price or fixed amount,
 * or a zero-money variant spread by original money. Each path may first drop virtual-fix-price
 * items from the working list when the discount fits within the other items. While spreading, one
 * item in each pass takes the exact remainder, so the parts add up to the intended total. With
 * doCal false, a path only reports whether the discount applies and records nothing on the items.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount.rule
{


    /*
	 * 整单优惠计算规则
	 */
    public class EntireDiscountRule : SingleDiscountRule, DiscountRule
    {

        /// <summary>
        /// Registration runs in the constructor, so it happens once for each instance created,
        /// before any other method is called on that instance.
        /// </summary>
        public EntireDiscountRule()
        {
            DiscountRegistrator.Instance.addRule(this);
        }

        /*
		 * 获取当前规则的优惠模型类型
		 */
        public DiscountModelType getDiscountModelType()
        {
            // The same type tags the group model built in initDiscountCompositeGroup and the model
            // that getAvailableBasketItems hands to the rule filter.
            return DiscountModelType.ENTIRE_DISCOUNT;
        }

        /*
		 * 初始化优惠实体类
		 * @param context 优惠上下文
		 * @param result 优惠结果
		 */
        public DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context, DiscountResult result)
        {
            // Each calculate path that gets past its doCal check calls this once and marks the new
            // group as used once, so all composites from one calculation share a single group.
            DiscountModel discountModel = new DiscountModel(getDiscountModelType());
            DiscountCompositeGroup discountCompositeGroup = new DiscountCompositeGroup(discountModel);
            return discountCompositeGroup;
        }

        /*
		 * 整单优惠计算
		 * @param context 优惠上下文
		 * @param result 优惠结果
		 * @param doCal 是否计算
		 */
        public bool calculate(DiscountContext context, DiscountResult result, bool doCal = true)
        {
            // Percentage discount takes precedence over the other two switches, and
            // getEntireDiscountMoney prefers the target price over the deduct amount; with none of
            // the three on, nothing is touched.
            if (!context.isOpenEntirePrice() && !context.isOpenEntireDiscount() && !context.isOpenEntireDeductAmount())
            {
                return false;
            }

            // The paths below remove virtual-fix-price entries from this returned list with
            // RemoveAt, and they do it before the doCal check as well.
            var basketItems = getAvailableBasketItems(context, result);
            if (basketItems.Count <= 0)
            {
                return false;
            }

            if (context.isOpenEntireDiscount())
            {
                return addByEntireDiscount(context, result, basketItems, doCal);
            }

            // When items other than virtual-fix-price ones carry no money, money cannot serve as
            // the sharing key, so the zero path spreads the discount by original money instead.
            var moneyExceptVirtualFix = getMoneyExceptVirtualFix(basketItems, null);
            if (moneyExceptVirtualFix == 0)
            {
                return addByZeroEntirePrice(context, result, basketItems, doCal);
            }

            return addByEntirePrice(context, result, basketItems, doCal);
        }

        /*
		 * 整单打折优惠
		 * @param context 优惠上下文
		 * @param result 优惠结果
		 * @param basketItems 购物篮条目
		 * @param doCal 是否计算
		 */
        private bool addByEntireDiscount(DiscountContext context, DiscountResult result, IList<BasketItem> basketItems, bool doCal)
        {
            // Only the Enjoy_Promotion portion counts for a percentage discount; if it is zero
            // there is nothing to discount and the rule reports false.
            var totalMoney = getTotalMoney(basketItems, DiscountMode.Enjoy_Promotion); // 剩余可享受促销金额
            if (totalMoney == 0)
            {
                return false;
            }
            // EntireDiscount is a percentage. Example: totalMoney 200 at discount 85 gives 170
            // after rounding, so reductionMoney is 30.
            var moneyAfterDiscount = NumberUtil.getMoneyAfterRound(totalMoney * context.EntireDiscount / 100); // 按整单折扣计算后的金额
            var reductionMoney = totalMoney - moneyAfterDiscount; // 整单折扣减免的金额
            var discount = context.EntireDiscount;

            var moneyExceptVirtualFix = getMoneyExceptVirtualFix(basketItems, DiscountMode.Enjoy_Promotion);
            // If the reduction fits within the non-fixed items, the fixed-price items are dropped
            // and the rate is recomputed so the same reduction falls only on the rest. Example:
            // total 200 with 50 fixed and reduction 30; 30 is no more than 150, so total becomes
            // 150 and the rate becomes (150 − 30) / 150 × 100 = 80.
            if (reductionMoney <= moneyExceptVirtualFix)
            {
                // 剔除线下固定价商品
                for (var i = (basketItems.Count - 1); i >= 0; i--)
                {
                    var basketItem = basketItems[i];
                    if (basketItem.VirtualFixPrice)
                    {
                        basketItems.RemoveAt(i);
                    }
                }
                totalMoney = getTotalMoney(basketItems, DiscountMode.Enjoy_Promotion);
                discount = NumberUtil.getRateAfterRound((totalMoney - reductionMoney) / totalMoney * 100);
            }

            // The item list may already have been trimmed at this point, even though nothing is
            // recorded.
            if (!doCal)
            {
                return true;
            }

            var discountCompositeGroup = initDiscountCompositeGroup(context, result);
            discountCompositeGroup.addUseCount(1);
            // Running sums of money seen and discount handed out, used to spot the final item and
            // give it the remainder.
            decimal? discountedMoney = new decimal(0);
            decimal? discountedDiscountMoney = new decimal(0);
            for (var i = basketItems.Count - 1; i >= 0; i--)
            {
                var basketItem = basketItems[i];
                var money = getTotalMoney(basketItem, DiscountMode.Enjoy_Promotion);
                // Items with no Enjoy_Promotion money get no composite, which keeps the remainder
                // check below tied to the last item that does carry money.
                if (money.GetValueOrDefault().CompareTo(0) == 0)
                {
                    continue;
                }
                var discountComposite = new DiscountComposite(discountCompositeGroup, basketItem);
                discountComposite.DiscountMode = DiscountMode.Enjoy_Promotion;
                discountComposite.CalculateType = CalculateType.Money;
                discountComposite.DiscountType = DiscountType.ENTIRE_DISCOUNT;
                // Pass-product items are priced through the additional-money helpers, so their
                // composites are marked Additional to match.
                if (basketItem.hasDiscountType(DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT))
                {
                    discountComposite.SubjectType = SubjectType.Additional;
                }
                discountComposite.Quantity = basketItem.Quantity;
                discountComposite.Discount = discount;
                discountedMoney = discountedMoney + money;
                // Once the running sum reaches the total, this is the last item with money,
                // because the loop skips zero-money items. It takes the exact remainder so that
                // rounding leftovers never make the parts differ from reductionMoney.
                if (discountedMoney.Value.CompareTo(totalMoney) == 0)
                {
                    discountComposite.DiscountMoney = reductionMoney - discountedDiscountMoney;
                }
                else
                {
                    // Example: money 60 at rate 80 gives 60 − 48 = 12.
                    discountComposite.DiscountMoney = money - NumberUtil.getMoneyAfterRound(money * discountComposite.Discount / 100);
                }
                discountedDiscountMoney = discountedDiscountMoney + discountComposite.DiscountMoney;
                var credentialPrice = getTotalPrice(basketItem, DiscountMode.Enjoy_Promotion);
                // (money − DiscountMoney) / Quantity is the per-unit amount after the discount,
                // rounded as a price. Example: money 60, DiscountMoney 12, quantity 3 gives 16,
                // which is subtracted from the credential price.
                discountComposite.DiscountPrice = credentialPrice - NumberUtil.getPriceAfterRound((money - discountComposite.DiscountMoney) / discountComposite.Quantity);
                discountComposite.CredentialPrice = credentialPrice;
                discountComposite.CredentialMoney = money;
                basketItem.addDiscountComposite(discountComposite);
            }
            return true;
        }

        /*
		 * 按折后价计算整单优惠
		 * @param context 优惠上下文
		 * @param result 优惠结果
		 * @param basketItems 购物篮条目
		 * @param doCal 是否计算
		 */
        private bool addByEntirePrice(DiscountContext context, DiscountResult result, IList<BasketItem> basketItems, bool doCal)
        {
            // Every item still in the list counts here, passing mode as null, because this path
            // also covers No_Enjoy_Promotion money.
            var totalMoney = getTotalMoney(basketItems, null); // 购物篮可拆单的总金额
            var totalDiscountMoney = getEntireDiscountMoney(context, result, basketItems); // 整单优惠总金额
            var moneyExceptVirtualFix = getMoneyExceptVirtualFix(basketItems, null);
            // This is the same fixed-price rule as in the percentage path; only total money is
            // recomputed, and the discount money stays as computed.
            if (totalDiscountMoney <= moneyExceptVirtualFix)
            {
                // 剔除线下固定价商品
                for (var i = (basketItems.Count - 1); i >= 0; i--)
                {
                    var basketItem = basketItems[i];
                    if (basketItem.VirtualFixPrice)
                    {
                        basketItems.RemoveAt(i);
                    }
                }
                totalMoney = getTotalMoney(basketItems, null);
            }
            // Converts the discount amount into a percentage. Example: total 200 with 50 off gives
            // 75. The per-item split uses this rate, and the remainder step absorbs any rounding.
            var discount = NumberUtil.getRateAfterRound(((totalMoney - totalDiscountMoney) / totalMoney) * 100);

            if (!doCal)
            {
                return true;
            }

            var discountCompositeGroup = initDiscountCompositeGroup(context, result);
            discountCompositeGroup.addUseCount(1);
            // The No_Enjoy_Promotion portion is handled first, with a proportional share of the
            // discount. Example: total 200, of which 40 is no-enjoy, with 50 off gives that
            // portion 10; the remaining 40 is then spread over 160. Subtracting keeps the two
            // shares summing to the full amount.
            var totalMoneyForNoEnjoyPromotion = getTotalMoney(basketItems, DiscountMode.No_Enjoy_Promotion);
            if (totalMoneyForNoEnjoyPromotion != 0)
            {
                var totalDiscountMoneyForNoEnjoyPromotion = NumberUtil.getMoneyAfterRound((totalDiscountMoney * totalMoneyForNoEnjoyPromotion) / totalMoney);
                addByEntirePrice(basketItems, discountCompositeGroup, totalMoneyForNoEnjoyPromotion, totalDiscountMoneyForNoEnjoyPromotion, discount, DiscountMode.No_Enjoy_Promotion);
                totalDiscountMoney = totalDiscountMoney - totalDiscountMoneyForNoEnjoyPromotion;
                totalMoney = totalMoney - totalMoneyForNoEnjoyPromotion;
            }

            // Skips the second pass when all of the money was in the No_Enjoy_Promotion portion.
            if (totalMoney != 0) {
                addByEntirePrice(basketItems, discountCompositeGroup, totalMoney, totalDiscountMoney, discount, DiscountMode.Enjoy_Promotion);
            }
            return true;
        }

        /*
		 * 按折后价计算整单优惠
		 * @param basketItems 购物篮可拆分条目
		 * @param discountCompositeGroup 优惠组件
		 * @param totalMoney 购物篮商品总金额
		 * @param totalDiscountMoney 整单优惠总金额
		 * @param discount 优惠折扣
                 * @param discountMode 优惠促销设置
		 */
        private void addByEntirePrice(IList<BasketItem> basketItems, DiscountCompositeGroup discountCompositeGroup, decimal? totalMoney, decimal? totalDiscountMoney, decimal? discount, DiscountMode discountMode)
        {
            // Each call keeps its own running sums, so within one mode the parts add up to that
            // mode's totalDiscountMoney.
            decimal? discountedMoney = new decimal(0);
            decimal? discountedDiscountMoney = new decimal(0);
            for (var i = basketItems.Count - 1; i >= 0; i--)
            {
                var basketItem = basketItems[i];
                var money = getTotalMoney(basketItem, discountMode);
                // Zero-money items are skipped so that the running sum reaches totalMoney exactly
                // at the last item that carries money.
                if (money == 0)
                {
                    continue;
                }
                var discountComposite = new DiscountComposite(discountCompositeGroup, basketItem);
                discountComposite.DiscountMode = discountMode;
                discountComposite.CalculateType = CalculateType.Money;
                discountComposite.DiscountType = DiscountType.ENTIRE_DISCOUNT;
                if (basketItem.hasDiscountType(DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT))
                {
                    discountComposite.SubjectType = SubjectType.Additional;
                }
                discountComposite.Quantity = basketItem.Quantity;
                discountComposite.Discount = discount;
                discountComposite.CredentialPrice = getTotalPrice(basketItem, discountMode);
                discountComposite.CredentialMoney = getTotalMoney(basketItem, discountMode);

                discountedMoney = (discountedMoney + money).Value;
                // The item that brings the running money to the pass total takes the exact
                // remainder of this pass's discount.
                if (discountedMoney.Value.CompareTo(totalMoney) == 0)
                {
                    discountComposite.DiscountMoney = totalDiscountMoney - discountedDiscountMoney;
                }
                else
                {
                    // Other items use the rate that addByEntirePrice derived from the overall
                    // totals, applied to their own credential money.
                    discountComposite.DiscountMoney = discountComposite.CredentialMoney - NumberUtil.getMoneyAfterRound(discountComposite.CredentialMoney * discountComposite.Discount / 100);
                }
                discountedDiscountMoney = discountedDiscountMoney + discountComposite.DiscountMoney;

                // Same per-unit derivation as in the percentage path, using this mode's credential
                // price and money.
                discountComposite.DiscountPrice = discountComposite.CredentialPrice - NumberUtil.getPriceAfterRound((discountComposite.CredentialMoney - discountComposite.DiscountMoney) / discountComposite.Quantity);

                basketItem.addDiscountComposite(discountComposite);
            }
        }

        /*
		 * 按0折后价计算整单优惠
		 * @param context 优惠上下文
		 * @param result 优惠结果
		 * @param basketItems 购物篮条目
		 * @param doCal 是否计算
		 */
        private bool addByZeroEntirePrice(DiscountContext context, DiscountResult result, IList<BasketItem> basketItems, bool doCal)
        {
            // Unlike addByEntirePrice, nothing is recomputed after removal, because this path
            // spreads by original money rather than by a rate.
            var totalDiscountMoney = getEntireDiscountMoney(context, result, basketItems); // 整单优惠总金额
            var moneyExceptVirtualFix = getMoneyExceptVirtualFix(basketItems, null);
            if (totalDiscountMoney <= moneyExceptVirtualFix)
            {
                // 剔除线下固定价商品
                for (var i = (basketItems.Count - 1); i >= 0; i--)
                {
                    var basketItem = basketItems[i];
                    if (basketItem.VirtualFixPrice)
                    {
                        basketItems.RemoveAt(i);
                    }
                }
            }
            if (!doCal)
            {
                return true;
            }

            var discountCompositeGroup = initDiscountCompositeGroup(context, result);
            discountCompositeGroup.addUseCount(1);
            // Original money is the sharing key here, since current money on the non-fixed items
            // is zero.
            var totalOriginalMoney = getTotalOriginalMoney(basketItems, null);
            var totalOriginalMoneyForNoEnjoyPromotion = getTotalOriginalMoney(basketItems, DiscountMode.No_Enjoy_Promotion);
            if (totalOriginalMoneyForNoEnjoyPromotion != 0)
            {
                // Proportional share by original money. Example: 30 off with original money 300,
                // of which 60 is no-enjoy, gives that portion 6 and leaves 24 over 240.
                var totalDiscountMoneyForNoEnjoyPromotion = NumberUtil.getMoneyAfterRound((totalDiscountMoney * totalOriginalMoneyForNoEnjoyPromotion) / totalOriginalMoney);
                addByZeroEntirePrice(basketItems, discountCompositeGroup, totalOriginalMoneyForNoEnjoyPromotion, totalDiscountMoneyForNoEnjoyPromotion, DiscountMode.No_Enjoy_Promotion);
                totalDiscountMoney = totalDiscountMoney - totalDiscountMoneyForNoEnjoyPromotion;
                totalOriginalMoney = totalOriginalMoney - totalOriginalMoneyForNoEnjoyPromotion;
            }

            // Unlike the money path, this pass runs even when nothing is left in the
            // Enjoy_Promotion portion.
            addByZeroEntirePrice(basketItems, discountCompositeGroup, totalOriginalMoney, totalDiscountMoney, DiscountMode.Enjoy_Promotion);
            return true;
        }

        /*
		 * 零折后价计算整单优惠
		 * @param basketItems 购物篮可拆分条目
		 * @param discountCompositeGroup 优惠组件
		 * @param totalOriginalMoney 购物篮原价总金额
		 * @param totalDiscountMoney 整单优惠总金额
                 * @param discountMode 优惠促销设置
		 */
        private void addByZeroEntirePrice(IList<BasketItem> basketItems, DiscountCompositeGroup discountCompositeGroup, decimal? totalOriginalMoney, decimal? totalDiscountMoney, DiscountMode discountMode)
        {
            // Running sums of original money seen and discount handed out in this pass.
            decimal? discountedOriginalMoney = new decimal(0);
            decimal? discountedDiscountMoney = new decimal(0);
            for (var i = basketItems.Count - 1; i >= 0; i--)
            {
                var basketItem = basketItems[i];
                // Zero-original-money items are not skipped here, so each item gets a composite
                // until the break below.
                var originalMoney = getTotalOriginalMoney(basketItem, discountMode);
                var discountComposite = new DiscountComposite(discountCompositeGroup, basketItem);
                discountComposite.DiscountMode = discountMode;
                discountComposite.CalculateType = CalculateType.Money;
                discountComposite.DiscountType = DiscountType.ENTIRE_DISCOUNT;
                if (basketItem.hasDiscountType(DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT))
                {
                    discountComposite.SubjectType = SubjectType.Additional;
                }
                discountComposite.Quantity = basketItem.Quantity;
                // No single rate describes this spread, so the rate is recorded as zero and the
                // amount goes in DiscountMoney.
                discountComposite.Discount = 0;
                discountComposite.CredentialPrice = getTotalPrice(basketItem, discountMode);
                discountComposite.CredentialMoney = getTotalMoney(basketItem, discountMode);

                discountedOriginalMoney = (discountedOriginalMoney + originalMoney).Value;
                if (discountedOriginalMoney.Value.CompareTo(totalOriginalMoney) == 0)
                {
                    discountComposite.DiscountMoney = totalDiscountMoney - discountedDiscountMoney;
                }
                else
                {
                    // Example: 30 off with total original money 300 gives an item with original
                    // money 100 a share of 10.
                    discountComposite.DiscountMoney = NumberUtil.getMoneyAfterRound((totalDiscountMoney * originalMoney) / totalOriginalMoney);
                }
                discountedDiscountMoney = discountedDiscountMoney + discountComposite.DiscountMoney;

                discountComposite.DiscountPrice = discountComposite.CredentialPrice - NumberUtil.getPriceAfterRound((discountComposite.CredentialMoney - discountComposite.DiscountMoney) / discountComposite.Quantity);

                basketItem.addDiscountComposite(discountComposite);

                // The composite is added before this check, so the item that completes the amount
                // keeps its record, and items not yet visited get none.
                if (discountedDiscountMoney.Value.CompareTo(totalDiscountMoney) == 0)
                {
                    break;
                }
            }
        }

        /*
		 * 获取整单优惠金额
		 * @param context 优惠上下文
		 * @param result 优惠结果
		 * @param shareBasketItems 可拆分购物篮商品
		 */
        private decimal? getEntireDiscountMoney(DiscountContext context, DiscountResult result, IList<BasketItem> shareBasketItems)
        {
            // Only reached when the percentage switch is off, so one of the target price or the
            // deduct amount is in effect.
            if (context.isOpenEntirePrice())
            {
                return getEntireDiscountMoneyByPrice(context, result, shareBasketItems);
            }
            return getEntireDiscountMoneyByDeductAmount(context, result, shareBasketItems);
        }

        /*
		 * 获取整单直减金额
		 * @param context 优惠上下文
		 * @param result 优惠结果
		 * @param shareBasketItems 可拆分购物篮商品
		 */
        private decimal? getEntireDiscountMoneyByDeductAmount(DiscountContext context, DiscountResult result, IList<BasketItem> shareBasketItems)
        {
            var totalMoney = getTotalMoney(shareBasketItems, null);
            // The amount off is capped at the money of the eligible items, so their total
            // cannot go below zero.
            if (context.EntireDeductAmount > totalMoney)
            {
                return totalMoney;
            }
            // Example: a deduct of 15 on eligible money 20 returns 15, and a deduct of 30 returns
            // 20.
            return context.EntireDeductAmount;
        }

        /*
		 * 按整单折后价获取整单优惠金额
		 * @param context 优惠上下文
		 * @param result 优惠结果
		 * @param shareBasketItems 可拆分购物篮商品
		 */
        private decimal? getEntireDiscountMoneyByPrice(DiscountContext context, DiscountResult result, IList<BasketItem> shareBasketItems)
        {
            // Turns a target order price, which includes tax and fees, into the pre-tax discount
            // money for the eligible items. The amounts of pass-product items and items excluded
            // from this rule are taken off both the order total and the target, so the ratio below
            // covers eligible items only.
            var totalMoney = getTotalMoney(result.DiscountBasketItems, null); // 已经计算折扣的商品价格金额
            var disableEntireMoney = getDisableEntireMoney(result, null, shareBasketItems); // 不支持整单优惠的商品价格金额
            var totalMoneyExceptDisableEntireMoney = totalMoney - disableEntireMoney;
            var totalMoneyForEntire = result.TotalAmountAfterDiscountApplied - result.PassProductDiscountTotalAmountWithTax; // 全部商品价格金额 -（排除） 次卡优惠的商品金额
            var entirePriceForCal = context.EntirePrice - result.PassProductDiscountTotalAmountWithTax; // 整单折后价 -（减） 次卡优惠的商品金额
            // With the switch off, the whole service fee leaves both sides. With it on, only the
            // share proportional to the excluded items' money leaves. Example: fee 10 with 40
            // excluded out of 200 removes 2.
            if (!DiscountSwitch.serviceFeeBaseOnDiscountResult(context.UserId))
            {
                var serviceFee = result.ServiceFeeWithTax;
                totalMoneyForEntire = totalMoneyForEntire - serviceFee;
                entirePriceForCal = entirePriceForCal - serviceFee;
            }
            else
            {
                if ((totalMoney != 0))
                {
                    var entireServiceFee = result.ServiceFeeWithTax;
                    var disableEntireServiceFee = NumberUtil.getMoneyAfterRound((entireServiceFee * disableEntireMoney) / totalMoney);
                    totalMoneyForEntire = totalMoneyForEntire - disableEntireServiceFee;
                    entirePriceForCal = entirePriceForCal - disableEntireServiceFee;
                }
            }
            var disableEntireMoneyWithTax = getDisableEntireMoneyWithTax(result, null, shareBasketItems);
            totalMoneyForEntire = totalMoneyForEntire - disableEntireMoneyWithTax;
            entirePriceForCal = entirePriceForCal - disableEntireMoneyWithTax;
            // With no eligible total to scale against, the target is divided by one plus the
            // combined tax and fee rate, then negated.
            if ((totalMoneyForEntire == 0))
            {
                var totalTaxServiceFee = (1 + getTaxRateByZeroMoney(context, result));
                return NumberUtil.getMoneyAfterRound((-entirePriceForCal) / totalTaxServiceFee);
            }
            else
            {
                // Scales the target back to pre-tax eligible money. Example: target 90, eligible
                // total with tax 120 and eligible money 100 give 75, so the discount money is 25.
                var targetEligibleMoney = (entirePriceForCal * totalMoneyExceptDisableEntireMoney) / totalMoneyForEntire;
                var roundedTargetEligibleMoney = NumberUtil.getMoneyAfterRound(targetEligibleMoney);
                return (totalMoneyExceptDisableEntireMoney - roundedTargetEligibleMoney);
            }
        }

        /*
		 * 计算零整单优惠金额时的税率
		 * @param context 优惠上下文
		 * @param result 优惠结果
		 */
        private decimal? getTaxRateByZeroMoney(DiscountContext context, DiscountResult result)
        {
            // Rates are summed as fractions. Example: tax 10 and service fee 5 with both switches
            // on give 0.10 + 0.05 + 0.005 = 0.155, and the caller divides by 1.155. The first
            // discount basket item alone decides whether tax applies, so the list must hold at
            // least one item.
            decimal? taxRate = new decimal(0);
            if ((context.TaxFeeRate != null))
            {
                if ((result.DiscountBasketItems[0].needCollectTax()))
                {
                    taxRate = (taxRate + (context.TaxFeeRate / 100));
                }
            }
            if ((context.ServiceFeeRate != null))
            {
                if ((DiscountSwitch.serviceFeeBaseOnDiscountResult(context.UserId)))
                {
                    taxRate = (taxRate + (context.ServiceFeeRate / 100));
                    if (DiscountSwitch.serviceFeeLevyTax(context.UserId) && context.TaxFeeRate != null)
                    {
                        taxRate = (taxRate + ((context.ServiceFeeRate / 100) * (context.TaxFeeRate / 100)));
                    }
                }
            }
            return taxRate;
        }

        /*
		 * 获取除线下固定价商品外的金额
		 * @param basketItems 购物篮可拆分条目
		 * @param discountMode 促销屏蔽设置
		 */
        private decimal? getMoneyExceptVirtualFix(IList<BasketItem> basketItems, DiscountMode? discountMode)
        {
            // Sums money over every item except those flagged VirtualFixPrice, passing
            // discountMode through to the per-item helper unchanged.
            decimal? totalMoney = new decimal(0);
            foreach (var basketItem in basketItems)
            {
                if (basketItem.VirtualFixPrice)
                {
                    continue;
                }
                totalMoney = totalMoney + getTotalMoney(basketItem, discountMode);
            }
            return totalMoney;
        }

        /*
		 * 获取不支持整单优惠的商品金额
		 * @param result 优惠结果
		 * @param discountMode 促销屏蔽设置
		 * @param shareBasketItems 可拆分购物篮商品
		 */
        private decimal? getDisableEntireMoney(DiscountResult result, DiscountMode? discountMode, IList<BasketItem> shareBasketItems)
        {
            // An item counts as excluded only if it neither enjoys the entire-discount model nor
            // appears in the shared list; Contains relies on the list's equality check.
            decimal? totalMoney = new decimal(0);
            foreach (var item in result.DiscountBasketItems)
            {
                if (DiscountModelTypeUtil.enjoyDiscount(item, DiscountModelType.ENTIRE_DISCOUNT))
                {
                    continue;
                }
                if (shareBasketItems.Contains(item))
                {
                    continue;
                }
                totalMoney = totalMoney + getTotalMoney(item, discountMode);
            }
            return totalMoney;
        }

        /*
		 * 获取不支持整单优惠的商品金额（含税）
		 * @param result 优惠结果
		 * @param discountMode 促销屏蔽设置
		 * @param shareBasketItems 可拆分购物篮商品
		 */
        private decimal? getDisableEntireMoneyWithTax(DiscountResult result, DiscountMode? discountMode, IList<BasketItem> shareBasketItems)
        {
            // Mirrors getDisableEntireMoney but sums amounts with tax, so both sides of the ratio
            // in getEntireDiscountMoneyByPrice stay consistent with the tax-inclusive totals.
            decimal? totalMoney = new decimal(0);
            foreach (var item in result.DiscountBasketItems)
            {
                if (DiscountModelTypeUtil.enjoyDiscount(item, DiscountModelType.ENTIRE_DISCOUNT))
                {
                    continue;
                }
                if (shareBasketItems.Contains(item))
                {
                    continue;
                }
                totalMoney = totalMoney + getTotalMoneyWithTax(item, discountMode);
            }
            return totalMoney;
        }

        /*
		 * 获取购物篮费用含税总额
		 * @param basketItems 购物篮条目
		 * @param discountMode 促销屏蔽设置
		 */
        private decimal? getTotalMoneyWithTax(ICollection<BasketItem> basketItems, DiscountMode? discountMode)
        {
            // Sums each item through the per-item helper, so pass-product items contribute their
            // additional amounts with tax.
            decimal? totalMoney = new decimal(0);
            foreach (var basketItem in basketItems)
            {
                totalMoney = totalMoney + getTotalMoneyWithTax(basketItem, discountMode);
            }
            return totalMoney;
        }

        /*
		 * 获取购物篮费用总额
		 * @param basketItems 购物篮条目
		 * @param discountMode 促销屏蔽设置
		 */
        private decimal? getTotalMoney(ICollection<BasketItem> basketItems, DiscountMode? discountMode)
        {
            // Each sum goes through the per-item helper, so pass-product items count by their
            // additional money rather than their plain money.
            decimal? totalMoney = new decimal(0);
            foreach (var basketItem in basketItems)
            {
                totalMoney = totalMoney + getTotalMoney(basketItem, discountMode);
            }
            return totalMoney;
        }

        /*
		 * 获取购物篮原价总额
		 * @param basketItems 购物篮条目
		 * @param discountMode 促销屏蔽设置
		 */
        private decimal? getTotalOriginalMoney(ICollection<BasketItem> basketItems, DiscountMode? discountMode)
        {
            // Used only by the zero-money path to build its sharing base.
            decimal? totalMoney = new decimal(0);
            foreach (var basketItem in basketItems)
            {
                totalMoney = totalMoney + getTotalOriginalMoney(basketItem, discountMode);
            }
            return totalMoney;
        }

        /*
		 * 获取购物篮条目含税总额
		 * @param basketItem 购物篮条目
		 * @param discountMode 促销屏蔽设置
		 */
        private decimal? getTotalMoneyWithTax(BasketItem basketItem, DiscountMode? discountMode)
        {
            // Pass-product items are summed through the additional variants with a null second
            // argument; the money, original-money, price and original-price helpers below follow
            // the same switch.
            if (basketItem.hasDiscountType(DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT))
            {
                return basketItem.getTotalAdditionalMoneyWithTax(discountMode, null);
            }
            return basketItem.getTotalMoneyWithTax(discountMode);
        }

        /*
		 * 获取购物篮费用总额
		 * @param basketItem 购物篮条目
		 * @param discountMode 促销屏蔽设置
		 */
        private decimal? getTotalMoney(BasketItem basketItem, DiscountMode? discountMode)
        {
            // Both totals and per-item shares go through this helper, so remainders and ratios are
            // computed on the same basis.
            if (basketItem.hasDiscountType(DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT))
            {
                return basketItem.getTotalAdditionalMoney(discountMode, null);
            }
            return basketItem.getTotalMoney(discountMode);
        }

        /*
		 * 获取购物篮费用原始总额
		 * @param basketItem 购物篮条目
		 * @param discountMode 促销屏蔽设置
		 */
        private decimal? getTotalOriginalMoney(BasketItem basketItem, DiscountMode? discountMode)
        {
            // Pass-product items report original money through the additional variant, matching
            // how the zero-money path shares by original money.
            if (basketItem.hasDiscountType(DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT))
            {
                return basketItem.getTotalOriginalAdditionalMoney(discountMode, null);
            }
            return basketItem.getTotalOriginalMoney(discountMode);
        }

        /*
		 * 获取购物篮条目价格
		 * @param basketItem 购物篮条目
		 * @param discountMode 促销屏蔽设置
		 */
        private decimal? getTotalPrice(BasketItem basketItem, DiscountMode? discountMode)
        {
            // Supplies the credential price that each composite's DiscountPrice is derived from.
            if (basketItem.hasDiscountType(DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT))
            {
                return basketItem.getTotalAdditionalPrice(discountMode, null);
            }
            return basketItem.getTotalPrice(discountMode);
        }

        /*
		 * 获取购物篮条目原始价格
		 * @param basketItem 购物篮条目
		 * @param discountMode 促销屏蔽设置
		 */
        private decimal? getTotalOriginalPrice(BasketItem basketItem, DiscountMode? discountMode)
        {
            // Follows the same switch as getTotalPrice, choosing the additional original price for
            // pass-product items.
            if (basketItem.hasDiscountType(DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT))
            {
                return basketItem.getTotalOriginalAdditionalPrice(discountMode, null);
            }
            return basketItem.getTotalOriginalPrice(discountMode);
        }
        
        /*
		 * 获取可享受整单优惠计算的购物篮条目
		 * @param context 优惠上下文
		 * @param result 优惠结果
		 */
        private IList<BasketItem> getAvailableBasketItems(DiscountContext context, DiscountResult result)
        {
            // The filter receives result.DiscountBasketItems together with a one-element list
            // holding a model of this rule's type; calculate treats an empty result as no
            // discount.
            var discountModels = new List<DiscountModel>{
                new DiscountModel(getDiscountModelType())
            };
            IList<BasketItem> availableBasketItems = context.HandlerContext.RuleFilter.basketItemsEnjoyExceptDiscountModel(result.DiscountBasketItems, discountModels);
            return availableBasketItems;
        }

    }


}
