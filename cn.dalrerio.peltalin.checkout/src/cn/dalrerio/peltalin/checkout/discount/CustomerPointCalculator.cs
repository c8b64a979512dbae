/*
 * Computes the loyalty points a customer earns on a checkout's discounted basket. calculatePoint
 * loads the customer's point rule, returns zero for ineligible customers or disabled rules, and
 * then picks a base-point method by the rule's reward type. Each base method skips items that fail
 * needCalculatePoint. On a sale the base points go to CustomerPointRewardRule for multipliers;
 * other sales types get the base points unchanged. The product-attribute path can fall back to a
 * nested per-item calculator that reads this instance's rule and eligibility check, so it depends
 * on calculatePoint having loaded customerPointRule first.
 */
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;
using System;
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.discount
{
    public class CustomerPointCalculator
    {
        private DiscountResult discountResult;
        
        /// <summary>
        /// Loaded on the first calculatePoint call and reused by later calls on the same instance;
        /// the private base-point methods and the nested calculator read it without null checks.
        /// </summary>
        private CustomerPointRule customerPointRule;

        public CustomerPointCalculator(DiscountResult discountResult)
        {
            this.discountResult = discountResult;
        }

        /// <summary>
        /// Returns zero with no rule, when EnablePointReward is not 1, when the customer Uid is
        /// zero or negative, or when the customer's category does not earn points; otherwise
        /// returns base points, multiplied on a sale.
        /// </summary>
        public virtual decimal? calculatePoint()
        {
            // 计算积分规则
            if (customerPointRule == null)
            {
                customerPointRule = DataProviderManager.DataProvider.getCustomerPointRule(discountResult.DiscountContext.UserId);
            }
            if (customerPointRule == null)
            {
                return 0m;
            }
            if (customerPointRule.EnablePointReward != 1)
            {
                return 0m;
            }
            if (discountResult.DiscountContext.Customer.Uid <= 0)
            {
                return 0m;
            }
            if (discountResult.DiscountContext.Customer.CustomerCategoryIsPoint == 0)
            {
                return 0m;
            }
            // 计算基本积分
            decimal? result;
            // Type 1 floors amount-per-point points, 2 keeps the fraction, 3 sums per-item
            // attribute points with no fallback, 4 grants one point past a threshold, 5 sums
            // attribute points with an amount fallback, and 6 is type 5 floored; any other type
            // earns nothing.
            switch (customerPointRule.PointRewardType)
            {
                default:
                    result = 0m;
                    break;
                case 1:
                    result = calculatePointReward();
                    break;
                case 2:
                    result = calculatePointByTotalAmount();
                    break;
                case 3:
                    result = calculateByProductAttribute(null);
                    break;
                case 4:
                    result = calculatePointRewardWithoutAccumulation();
                    break;
                case 5:
                    result = calculateByProductAttributeOrItemTotalAmount();
                    break;
                case 6:
                    result = calculateByProductAttributeOrItemTotalAmount();
                    // calculateByProductAttribute always wraps its sum in a value, so Value is
                    // available here; for example 12.75 becomes 12.
                    result = decimal.Floor(result.Value);
                    break;
            }
            // 计算倍数
            if (discountResult.DiscountContext.SalesType == SalesType.SALE)
            {
                return new CustomerPointRewardRule(discountResult).calculatePoint(result);
            }
            if (discountResult.DiscountContext.SalesType == SalesType.REFUND)
            {
                return result;
            }
            return result;
        }

        /// <summary>
        /// Grants exactly one point when the eligible amount reaches the required amount, with no
        /// extra points for multiples of it. For example, a requirement of 100 gives 1 point at 100
        /// or 250 and 0 at 99.99. A missing, zero or negative requirement gives 0.
        /// </summary>
        private decimal? calculatePointRewardWithoutAccumulation()
        {
            decimal? pointRewardRequiredAmount = customerPointRule.PointRewardRequiredAmount;
            if (!pointRewardRequiredAmount.HasValue || 0m.CompareTo(pointRewardRequiredAmount) >= 0)
            {
                return 0m;
            }
            decimal? totalAmount = calculateTotalAmountForGainPoint();
            // A null eligible amount counts as zero here, so it never meets a positive
            // requirement.
            if (totalAmount.GetValueOrDefault().CompareTo(pointRewardRequiredAmount) < 0)
            {
                return 0m;
            }
            return decimal.One;
        }



        /// <summary>
        /// Starts from the discounted order total including additional price and subtracts the
        /// taxed total of each item that fails needCalculatePoint. For example, an order total of
        /// 150 with one excluded item totalling 30 leaves 120. A missing order total gives 0.
        /// </summary>
        private decimal? calculateTotalAmountForGainPoint()
        {
            decimal? totalAmount = discountResult.TotalAmountAfterDiscountAppliedWithAdditionalPrice;
            if (!totalAmount.HasValue)
            {
                return 0m;
            }
            foreach (BasketItem discountBasketItem in discountResult.DiscountBasketItems)
            {
                if (!needCalculatePoint(discountBasketItem))
                {
                    totalAmount = totalAmount - discountBasketItem.getTotalMoneyWithTax(default(DiscountMode?));
                }
            }
            return totalAmount;
        }

        /// <summary>
        /// Decides whether an item earns points. The checks run in order, and the first failing
        /// check excludes the item.
        /// </summary>
        private bool needCalculatePoint(BasketItem item)
        {
            if (!item.Quantity.HasValue)
            {
                return false;
            }
            // Pass-product items earn points only when the switch for the user allows it;
            // point-exchange products never earn points.
            if (item.hasDiscountType(DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT) && !DiscountSwitch.usePassProductNeedGaingPoint(discountResult.DiscountContext.UserId))
            {
                return false;
            }
            if (item.hasDiscountType(DiscountType.CUSTOMER_POINT_EXCHANGE_PRODUCT_DISCOUNT))
            {
                return false;
            }
            // Items without a barcode depend on the rule's setting; items with a barcode need
            // their own IsPoint flag to equal 1.
            if (string.IsNullOrEmpty(item.Barcode))
            {
                if (!customerPointRule.noBarcodeProductCanGaintPoint())
                {
                    return false;
                }
            }
            else if (item.IsPoint != 1)
            {
                return false;
            }
            // Only zero-priced gifts are excluded; a gift that carries a price can still earn
            // points.
            if (item.IsGift && item.getTotalMoneyWithTax(default(DiscountMode?)).GetValueOrDefault().CompareTo(decimal.Zero) == 0)
            {
                return false;
            }
            // With DiscountNoPoint set, any discount outside the tolerated kinds in
            // hasDiscountTypeExceptTarget excludes the item.
            if (customerPointRule.DiscountNoPoint == 1 && hasDiscountTypeExceptTarget(item))
            {
                return false;
            }
            // With VipPriceNotPoint set, items priced with the customer discount earn nothing.
            if (customerPointRule.VipPriceNotPoint == 1 && item.hasDiscountType(DiscountType.CUSTOMER_DISCOUNT))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true at the first discount composite whose type is not one of the six listed
        /// kinds; an item with no composites returns false.
        /// </summary>
        private bool hasDiscountTypeExceptTarget(BasketItem item)
        {
            foreach (DiscountComposite discountComposite in item.DiscountComposites)
            {
                switch (discountComposite.DiscountType)
                {
                    case DiscountType.CUSTOMER_DISCOUNT:
                    case DiscountType.ITEM_MANUAL_DISCOUNT:
                    case DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT:
                    case DiscountType.CUSTOMER_POINT_EXCHANGE_MONEY_DISCOUNT:
                    case DiscountType.CUSTOMER_POINT_EXCHANGE_PRODUCT_DISCOUNT:
                    case DiscountType.ENTIRE_DISCOUNT:
                        break;
                    default:
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Floors the eligible amount divided by the amount per point: 257 at 10 per point gives
        /// 25.7, returned as 25. A null quotient counts as zero.
        /// </summary>
        private decimal? calculatePointReward()
        {
            decimal? amountExchangePoint = customerPointRule.AmountExchangePoint;
            if (!amountExchangePoint.HasValue || 0m.CompareTo(amountExchangePoint) >= 0)
            {
                return 0m;
            }
            decimal? totalAmount = calculateTotalAmountForGainPoint();
            decimal? pointAmount = totalAmount / amountExchangePoint;
            return decimal.Floor(pointAmount.GetValueOrDefault());
        }

        /// <summary>
        /// Same division as calculatePointReward but keeps the fraction, so 257 at 10 per point
        /// gives 25.7.
        /// </summary>
        private decimal? calculatePointByTotalAmount()
        {
            decimal? amountExchangePoint = customerPointRule.AmountExchangePoint;
            if (!amountExchangePoint.HasValue || 0m.CompareTo(amountExchangePoint) >= 0)
            {
                return 0m;
            }
            decimal? totalAmount = calculateTotalAmountForGainPoint();
            return totalAmount / amountExchangePoint;
        }

        /// <summary>
        /// Sums per-item points for eligible items. For each item, a barcode-less item with a
        /// fallback uses the fallback. Otherwise, a positive RewardPoint on the item wins, then a
        /// matching category rule, then the fallback if one is given; with none of these the item
        /// adds nothing. When several category rules share a CategoryUid, the last one in the list
        /// is used. A RewardPointType other than null, 0 or 1 adds nothing.
        /// </summary>
        private decimal? calculateByProductAttribute(TicketItemPointCalculator itemPointCalculatorUsedWhenItemNotCalculateByProcuctAttr)
        {
            IList<CategoryPointRule> categoryPointRules = DataProviderManager.DataProvider.getCategoryPointRules(discountResult.DiscountContext.UserId);
            IDictionary<long?, CategoryPointRule> categoryPointRuleMap = new Dictionary<long?, CategoryPointRule>();
            if (categoryPointRules != null)
            {
                foreach (CategoryPointRule rule in categoryPointRules)
                {
                    categoryPointRuleMap[rule.CategoryUid] = rule;
                }
            }
            decimal? point = 0m;
            foreach (BasketItem item in discountResult.DiscountBasketItems)
            {
                if (!needCalculatePoint(item))
                {
                    continue;
                }
                if (string.IsNullOrEmpty(item.Barcode) && itemPointCalculatorUsedWhenItemNotCalculateByProcuctAttr != null)
                {
                    point += itemPointCalculatorUsedWhenItemNotCalculateByProcuctAttr.calculate(item);
                    continue;
                }
                if (item.RewardPoint.HasValue && item.RewardPoint.Value.CompareTo(decimal.Zero) > 0)
                {
                    decimal? rewardPointType = item.RewardPointType;
                    if (rewardPointType.HasValue && NumberUtil.Equals(rewardPointType, decimal.One))
                    {
                        // RewardPoint is a percentage of the taxed total: a total of 80 with
                        // RewardPoint 5 earns 4 points.
                        decimal? itemPoint = item.getTotalMoneyWithTax(default(DiscountMode?)) * item.RewardPoint / 100m;
                        point += itemPoint;
                    }
                    else if (!rewardPointType.HasValue || NumberUtil.Equals(rewardPointType, 0m))
                    {
                        decimal? perProductPoint = calculatePerProductPointByDiscountRate(item, item.RewardPoint);
                        // RewardPoint is per unit: 3 units at 2 points each earn 6, after any
                        // discount scaling.
                        point += item.Quantity * perProductPoint;
                    }
                }
                else if (item.CategoryUid != 0 && categoryPointRuleMap.ContainsKey(item.CategoryUid))
                {
                    CategoryPointRule categoryPointRule = categoryPointRuleMap[item.CategoryUid];
                    // A map entry that is null earns zero rather than skipping to the fallback.
                    decimal? categoryPoint = ((categoryPointRule == null) ? 0m : categoryPointRule.calculatePoint(item.Quantity, item.getTotalMoneyWithTax(default(DiscountMode?))));
                    point += categoryPoint;
                }
                else if (itemPointCalculatorUsedWhenItemNotCalculateByProcuctAttr != null)
                {
                    point += itemPointCalculatorUsedWhenItemNotCalculateByProcuctAttr.calculate(item);
                }
            }
            // Banker's rounding to two places: 2.345 becomes 2.34 and 2.355 becomes 2.36.
            return new decimal?(Math.Round(point.Value, 2, MidpointRounding.ToEven));
        }


        /// <summary>
        /// Passes a fallback bound to this instance, so items without attribute or category points
        /// are paid by amount.
        /// </summary>
        private decimal? calculateByProductAttributeOrItemTotalAmount()
        {
            return calculateByProductAttribute(new ProductAttributeOrItemTotalAmountTicketItemPointCalculator(this));
        }

        /// <summary>
        /// Only a manual, promotion, customer or entire-order discount triggers scaling by total
        /// money over original money; an item without one of these keeps its per-unit points.
        /// </summary>
        private decimal? calculatePerProductPointByDiscountRate(BasketItem item, decimal? orignPerProductPoint)
        {
            bool hasDiscount = false;
            foreach (DiscountComposite discountComposite in item.DiscountComposites)
            {
                DiscountType discountType = discountComposite.DiscountType;
                if (DiscountType.ITEM_MANUAL_DISCOUNT.Equals(discountType) || DiscountType.PROMOTION_PRODUCT_DISCOUNT.Equals(discountType) || DiscountType.CUSTOMER_DISCOUNT.Equals(discountType) || DiscountType.ENTIRE_DISCOUNT.Equals(discountType))
                {
                    hasDiscount = true;
                    break;
                }
            }
            if (hasDiscount)
            {
                // A unit priced 10 with an original price of 20 halves the per-unit points. A zero
                // original total leaves the per-unit points unscaled.
                decimal? originalMoney = item.getTotalOriginalMoney(default(DiscountMode?));
                if (originalMoney == 0m)
                {
                    return orignPerProductPoint;
                }
                decimal? discountRate = item.getTotalMoney(default(DiscountMode?)) / originalMoney;
                return orignPerProductPoint * discountRate;
            }
            return orignPerProductPoint;
        }

        /// <summary>
        /// Per-item fallback used by calculateByProductAttribute for items that the attribute and
        /// category rules do not cover.
        /// </summary>
        private interface TicketItemPointCalculator
        {
            decimal? calculate(BasketItem item);
        }

        private class ProductAttributeOrItemTotalAmountTicketItemPointCalculator : TicketItemPointCalculator
        {
            private CustomerPointCalculator customerPointCalculator;

            public ProductAttributeOrItemTotalAmountTicketItemPointCalculator(CustomerPointCalculator customerPointCalculator)
            {
                this.customerPointCalculator = customerPointCalculator;
            }

            /// <summary>
            /// Returns the item's getTotalMoney divided by the amount per point, without flooring;
            /// for example 45 at 10 per point gives 4.5. It checks the rate and the item's
            /// eligibility again on its own. This uses getTotalMoney, while the other methods use
            /// getTotalMoneyWithTax.
            /// </summary>
            public decimal? calculate(BasketItem item)
            {
                decimal? amountExchangePoint = customerPointCalculator.customerPointRule.AmountExchangePoint;
                if (!amountExchangePoint.HasValue || 0m.CompareTo(amountExchangePoint) >= 0)
                {
                    return 0m;
                }
                if (!customerPointCalculator.needCalculatePoint(item))
                {
                    return 0m;
                }
                decimal? totalMoney = item.getTotalMoney(default(DiscountMode?));
                return totalMoney / amountExchangePoint;
            }
        }
    }
}
