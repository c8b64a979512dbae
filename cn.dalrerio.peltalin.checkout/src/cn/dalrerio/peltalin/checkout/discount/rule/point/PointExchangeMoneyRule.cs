/*
 * Turns a customer's loyalty points into a money discount and spreads it over the eligible basket
 * items. calculate checks the context flags and the point balance, then loads the customer's point
 * rule and exchange tiers from DataProviderManager.DataProvider. getPointExchangeMoney resolves
 * the settings, getEquivalentMoney computes the capped money, and getEquivalentPoint computes the
 * points that money consumes. Both amounts are then shared out across the items, and each item's
 * share is split into an Enjoy_Promotion part and a No_Enjoy_Promotion part. Every composite
 * created in one run joins a single DiscountCompositeGroup.
 */
using System;
using System.Collections.Generic;
namespace cn.dalrerio.peltalin.checkout.discount.rule.point
{
	
	using CustomerPointExchangeAmount = cn.dalrerio.peltalin.checkout.domain.CustomerPointExchangeAmount;
	using CustomerPointRule = cn.dalrerio.peltalin.checkout.domain.CustomerPointRule;
	using DataProviderManager = cn.dalrerio.peltalin.checkout.data.DataProviderManager;
	using BasketItemUtil = cn.dalrerio.peltalin.checkout.util.BasketItemUtil;
	using NumberUtil = cn.dalrerio.peltalin.checkout.util.NumberUtil;
	using BasketItem = cn.dalrerio.peltalin.checkout.vo.BasketItem;
	using CalculateType = cn.dalrerio.peltalin.checkout.vo.CalculateType;
	using DiscountComposite = cn.dalrerio.peltalin.checkout.vo.DiscountComposite;
	using DiscountCompositeGroup = cn.dalrerio.peltalin.checkout.vo.DiscountCompositeGroup;
	using DiscountContext = cn.dalrerio.peltalin.checkout.vo.DiscountContext;
	using DiscountMode = cn.dalrerio.peltalin.checkout.vo.DiscountMode;
	using DiscountModel = cn.dalrerio.peltalin.checkout.vo.DiscountModel;
	using DiscountModelType = cn.dalrerio.peltalin.checkout.vo.DiscountModelType;
	using DiscountType = cn.dalrerio.peltalin.checkout.vo.DiscountType;
	using RoundingType = cn.dalrerio.peltalin.checkout.vo.RoundingType;
	
	
	public class PointExchangeMoneyRule : SingleDiscountRule, DiscountRule
	{
		public PointExchangeMoneyRule()
		{
			// The instance adds itself to DiscountRegistrator.Instance while it is being
			// constructed, so creating the object is what registers the rule.
			DiscountRegistrator.Instance.addRule(this);
		}
		public DiscountModelType getDiscountModelType()
		{
			return DiscountModelType.CUSTOMER_POINT_EXCHANGE_MONEY;
		}

        /// <summary>
        /// Holds the resolved exchange settings: PointExchangeAmount points buy AmountToExchange
        /// money, plus the cap mode and percentage, the shortfall flag, the calculate rule and the
        /// per-use point cap. getPointExchangeMoney fills it either from a matching tier or from
        /// the customer rule itself.
        /// </summary>
        private class PointExchangeMoney
        {
            public virtual decimal PointExchangeAmount
            {
                get { return pointExchangeAmount; }
                set { pointExchangeAmount = value; }
            }
            private decimal pointExchangeAmount = default(decimal);

            public virtual decimal AmountToExchange
            {
                get { return amountToExchange; }
                set { amountToExchange = value; }
            }
            private decimal amountToExchange = default(decimal);

            public virtual int? AmountExchangeMode
            {
                get { return amountExchangeMode; }
                set { amountExchangeMode = value; }
            }
            private int? amountExchangeMode = null;

            public virtual decimal? MaxPercentage
            {
                get { return maxPercentage; }
                set { maxPercentage = value; }
            }
            private decimal? maxPercentage = null;

            public virtual int? ShortfallExchangeable
            {
                get { return shortfallExchangeable; }
                set { shortfallExchangeable = value; }
            }
            private int? shortfallExchangeable = null;

            public virtual int? CalculateRule
            {
                get { return calculateRule; }
                set { calculateRule = value; }
            }
            private int? calculateRule = null;

            public virtual decimal? MaxExchangePointOnce
            {
                get { return maxExchangePointOnce; }
                set { maxExchangePointOnce = value; }
            }
            private decimal? maxExchangePointOnce = null;
        }
		
		/// <summary>
		/// Returns false when the rule does not apply. With doCal false it only reports
		/// applicability and writes no composites; otherwise it attaches discount composites to the
		/// items and returns true.
		/// </summary>
		public bool calculate(DiscountContext context, DiscountResult result, bool doCal = true)
		{
			if (!context.ApplyCustomerPoint)
			{
				return false;
			}
			
			// The rule stays out of the calculation when the context applies the product-and-money
			// point exchange instead.
			if (context.ApplyPointExchangeProductAndMoneyRule)
			{
				return false;
			}
			
			decimal? currentPoint = context.Customer.Point;
			// A null point balance is read as zero, so the rule does not apply.
			if (currentPoint.GetValueOrDefault() <= decimal.Zero)
			{
				return false;
			}
			
			CustomerPointRule customerPointRule = DataProviderManager.DataProvider.getCustomerPointRule(context.UserId);
			IList<CustomerPointExchangeAmount> customerPointExchangeAmount = DataProviderManager.DataProvider.getCustomerPointExchangeAmount(context.UserId);
			
			IList<BasketItem> availableProducts = getAvailableBasketItems(context, result);
			// This is the money total over the eligible items, passing null as the mode argument.
			// It is the base for both the cap and the proportional split.
			decimal? totalMoney = BasketItemUtil.totalMoney(null, availableProducts);
			
			PointExchangeMoney pointExchangeMoney = getPointExchangeMoney(customerPointRule, context.Customer.Point, totalMoney, customerPointExchangeAmount);
			if (pointExchangeMoney == null)
			{
				return false;
			}
			
			decimal? equivalentMoney = getEquivalentMoney(pointExchangeMoney, totalMoney, context.Customer.Point, context.RoundingType);
			if (equivalentMoney == decimal.Zero)
			{
				return false;
			}
			
			decimal? givenPoint = getEquivalentPoint(pointExchangeMoney, equivalentMoney, context.Customer.Point);
			// Rounding can leave zero points for a small money amount. In that case no discount is
			// given.
			if (givenPoint.GetValueOrDefault() <= decimal.Zero)
			{
				return false;
			}
			
			if (!doCal)
			{
				return true;
			}
			
			DiscountModel model = new DiscountModel(getDiscountModelType());
			DiscountCompositeGroup group = new DiscountCompositeGroup(model);
			// One use is counted for the whole basket, however many items receive a share.
			group.addUseCount(1);
			
			// These running remainders let the final item absorb any rounding difference, so the
			// per-item shares add up exactly to equivalentMoney and givenPoint.
			decimal? restGivenPoint = givenPoint;
			decimal? restExchangeMoney = equivalentMoney;
			decimal? currentTotalMoney = new decimal?(decimal.Zero);
			foreach (BasketItem basketItem in availableProducts)
			{
				// Items with zero money get no composite and add nothing to the running total.
				decimal? appliedMoney = basketItem.getTotalMoney(null);
				if (appliedMoney.GetValueOrDefault().CompareTo(decimal.Zero) == 0)
				{
					continue;
				}
				
				currentTotalMoney = currentTotalMoney + appliedMoney;
				// Example: equivalentMoney 10, givenPoint 1000, items worth 30 and 70 (total 100).
				// The first item gets 10*30/100 = 3 money and 300 points, leaving 7 and 700. At
				// the second item the running total reaches 100, so it takes the remaining 7 and
				// 700.
				if (currentTotalMoney.GetValueOrDefault().CompareTo(totalMoney) == 0)
				{
					doExchangeMoney(group, basketItem, restExchangeMoney, restGivenPoint);
				}
				else
				{
					// Each share is proportional to the item's money and rounded with the money
					// and point rounding helpers.
					decimal? exchangeMoney = equivalentMoney * appliedMoney / totalMoney;
                    exchangeMoney = NumberUtil.getMoneyAfterRound(exchangeMoney);
					decimal? appliedPoint = givenPoint * appliedMoney / totalMoney;
					appliedPoint = NumberUtil.getPointAfterRound(appliedPoint);
					doExchangeMoney(group, basketItem, exchangeMoney, appliedPoint);
					restExchangeMoney = restExchangeMoney - exchangeMoney;
					restGivenPoint = restGivenPoint - appliedPoint;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Starts from the items the rule filter says may still take a discount other than this
		/// model type. It then drops any item that already carries a CUSTOMER_PASS_PRODUCT_DISCOUNT
		/// composite.
		/// </summary>
		private IList<BasketItem> getAvailableBasketItems(DiscountContext context, DiscountResult result)
		{
			List<DiscountModel> excludedModels = new List<DiscountModel>(new DiscountModel[]{new DiscountModel(getDiscountModelType())});
			IList<BasketItem> originalItems = context.HandlerContext.RuleFilter.basketItemsEnjoyExceptDiscountModel(result.DiscountBasketItems, excludedModels);
			// The loop walks backwards so that removing an item does not shift the entries still
			// to be visited.
			for (int i = originalItems.Count - 1; i >= 0; i--)
			{
				BasketItem item = originalItems[i];
				foreach (DiscountComposite discountComposite in item.DiscountComposites)
				{
					if (discountComposite.DiscountType == DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT)
					{
						originalItems.Remove(item);
						break;
					}
				}
			}
			return originalItems;
		}
		
		/// <summary>
		/// The enjoy part is computed first because the no-enjoy part is defined as whatever is
		/// left of the item's share.
		/// </summary>
		private void doExchangeMoney(DiscountCompositeGroup discountCompositeGroup, BasketItem basketItem, decimal? exchangeMoney, decimal? appliedPoint)
		{
			decimal? totalMoney = basketItem.getTotalMoney(null);
			DiscountComposite enjoyDiscountComposite = addEnjoyDiscountComposite(discountCompositeGroup, basketItem, exchangeMoney, appliedPoint, totalMoney);
			addNoEnjoyDiscountComposite(discountCompositeGroup, basketItem, exchangeMoney, appliedPoint, totalMoney, enjoyDiscountComposite);
		}
		
		/// <summary>
		/// Returns null when the item has no No_Enjoy_Promotion money or nothing is left after the
		/// enjoy part.
		/// </summary>
		private DiscountComposite addNoEnjoyDiscountComposite(DiscountCompositeGroup discountCompositeGroup, BasketItem basketItem, decimal? exchangeMoney, decimal? appliedPoint, decimal? totalMoney, DiscountComposite enjoyDiscountComposite)
		{
			decimal? totalMoneyforNoEnjoyDiscount = basketItem.getTotalMoney(DiscountMode.No_Enjoy_Promotion);
			if (totalMoneyforNoEnjoyDiscount.GetValueOrDefault().CompareTo(decimal.Zero) == 0)
			{
				return null;
			}
			
			decimal? moneyFromPoint = exchangeMoney;
			decimal? appliedPointForDiscountMode = appliedPoint;
			if (enjoyDiscountComposite != null)
			{
				// Subtracting the enjoy composite's money and points keeps the two parts summing
				// to the item's share. Example: share 8 with 6 in the enjoy part leaves 2 here.
				moneyFromPoint = exchangeMoney - enjoyDiscountComposite.MoneyFromCustomerPoint;
				appliedPointForDiscountMode = appliedPoint - enjoyDiscountComposite.CustomerPoint;
			}
			
			if (moneyFromPoint.GetValueOrDefault().CompareTo(decimal.Zero) == 0)
			{
				return null;
			}
			
			DiscountComposite composite = new DiscountComposite(discountCompositeGroup, basketItem);
			composite.DiscountMode = DiscountMode.No_Enjoy_Promotion;
			composite.CalculateType = CalculateType.Money;
			composite.DiscountType = DiscountType.CUSTOMER_POINT_EXCHANGE_MONEY_DISCOUNT;
			composite.Quantity = basketItem.Quantity;
			// Discount is the percentage that remains payable. Example: mode total 50 and point
			// money 5 give (45/50)*100 = 90.
			composite.Discount = NumberUtil.getRateAfterRound((totalMoneyforNoEnjoyDiscount - moneyFromPoint) / totalMoneyforNoEnjoyDiscount * 100);
			composite.DiscountMoney = moneyFromPoint;
			// The unit price reduction is the point money divided by the item quantity, then
			// price-rounded.
			composite.DiscountPrice = NumberUtil.getPriceAfterRound(moneyFromPoint/basketItem.Quantity);
			composite.CredentialMoney = basketItem.getTotalMoney(DiscountMode.No_Enjoy_Promotion);
			composite.CredentialPrice = basketItem.getTotalPrice(DiscountMode.No_Enjoy_Promotion);
			composite.MoneyFromCustomerPoint = moneyFromPoint;
			composite.CustomerPoint = appliedPointForDiscountMode;
			
			basketItem.addDiscountComposite(composite);
			return composite;
		}
		
		/// <summary>
		/// The enjoy part gets the Enjoy_Promotion fraction of the item's share. Example: item
		/// total 80, enjoy total 60 and share 8 give 8*60/80 = 6 money. Returns null when there is
		/// no enjoy money or the rounded share is zero.
		/// </summary>
		private DiscountComposite addEnjoyDiscountComposite(DiscountCompositeGroup discountCompositeGroup, BasketItem basketItem, decimal? exchangeMoney, decimal? appliedPoint, decimal? totalMoney)
		{
			decimal? totalMoneyForEnjoyDiscount = basketItem.getTotalMoney(DiscountMode.Enjoy_Promotion);
			if (totalMoneyForEnjoyDiscount.GetValueOrDefault().CompareTo(decimal.Zero) == 0)
			{
				return null;
			}
			
			decimal? moneyFromPoint = NumberUtil.getMoneyAfterRound(exchangeMoney * totalMoneyForEnjoyDiscount/totalMoney);
			// Points are split by the same fraction and rounded separately from the money.
			decimal? appliedPointForDiscountMode = NumberUtil.getPointAfterRound(appliedPoint * totalMoneyForEnjoyDiscount/totalMoney);
			if (moneyFromPoint.GetValueOrDefault().CompareTo(decimal.Zero) == 0)
			{
				return null;
			}
			
			DiscountComposite composite = new DiscountComposite(discountCompositeGroup, basketItem);
			composite.DiscountMode = DiscountMode.Enjoy_Promotion;
			composite.CalculateType = CalculateType.Money;
			composite.DiscountType = DiscountType.CUSTOMER_POINT_EXCHANGE_MONEY_DISCOUNT;
			composite.Quantity = basketItem.Quantity;
			composite.Discount = NumberUtil.getRateAfterRound((totalMoneyForEnjoyDiscount - moneyFromPoint) / totalMoneyForEnjoyDiscount * 100);
			composite.DiscountMoney = moneyFromPoint;
			composite.DiscountPrice = NumberUtil.getPriceAfterRound(moneyFromPoint/basketItem.Quantity);
			composite.CredentialMoney = basketItem.getTotalMoney(DiscountMode.Enjoy_Promotion);
			composite.CredentialPrice = basketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
			composite.MoneyFromCustomerPoint = moneyFromPoint;
			composite.CustomerPoint = appliedPointForDiscountMode;
			
			basketItem.addDiscountComposite(composite);
			return composite;
		}
		
		/// <summary>
		/// First caps the points at MaxExchangePointOnce, then converts them to money. Under
		/// CalculateRule 1 only whole blocks count: 250 points at 100 points per 1 unit give 2.
		/// Otherwise the conversion is proportional and gives 2.5. The result is then limited to
		/// the basket total, and the smaller value is returned.
		/// </summary>
		private decimal? getEquivalentMoney(PointExchangeMoney pointExchangeMoney, decimal? totalAmountAfterDiscountApplied, decimal? customerPoint, RoundingType roundingType)
		{
			int roundingBase = 100;
			if (pointExchangeMoney.MaxExchangePointOnce != null && customerPoint > pointExchangeMoney.MaxExchangePointOnce)
			{
				customerPoint = pointExchangeMoney.MaxExchangePointOnce;
			}
			decimal? equivalentMoney;
			if (pointExchangeMoney.CalculateRule == 1)
			{
				decimal trunc = (decimal) Math.Truncate((decimal) (customerPoint / (decimal?)pointExchangeMoney.PointExchangeAmount));
				equivalentMoney = NumberUtil.getMoneyAfterRound((decimal?) (trunc * pointExchangeMoney.AmountToExchange));
			}
			else
			{
				equivalentMoney = NumberUtil.getMoneyAfterRound((customerPoint / (decimal?)pointExchangeMoney.PointExchangeAmount) * pointExchangeMoney.AmountToExchange);
			}
			
			decimal restAmount = totalAmountAfterDiscountApplied.GetValueOrDefault();
			// With AmountExchangeMode 1 and a nonzero MaxPercentage, the limit becomes that
			// percentage of the basket total instead of the full total.
			if (pointExchangeMoney.AmountExchangeMode == 1 && pointExchangeMoney.MaxPercentage != null && pointExchangeMoney.MaxPercentage != decimal.Zero)
			{
                // Example: a total of 200 with MaxPercentage 30 gives a limit of 200*30/100 = 60.
                restAmount = NumberUtil.getMoneyAfterRound((restAmount * pointExchangeMoney.MaxPercentage) / (decimal?)roundingBase).Value;
			}
			
			if (pointExchangeMoney.CalculateRule == 1)
			{
				// Under CalculateRule 1 the limit is also cut down to whole blocks of
				// AmountToExchange. Example: a limit of 60 with blocks of 25 gives 2 blocks, so
				// 50.
				decimal trunc = (decimal) Math.Truncate(restAmount / pointExchangeMoney.AmountToExchange);
				restAmount = NumberUtil.getMoneyAfterRound((decimal?) (trunc * pointExchangeMoney.AmountToExchange)).Value;
			}
			
			if (restAmount.CompareTo(equivalentMoney) < 0)
			{
				equivalentMoney = new decimal?(restAmount);
			}
			
			return equivalentMoney;
		}
		
		/// <summary>
		/// Converts money back into points with the same ratio and never returns more than the
		/// customer's balance. Example: 2 money at 100 points per 1 unit gives 200 points.
		/// </summary>
		private decimal? getEquivalentPoint(PointExchangeMoney pointExchangeMoney, decimal? money, decimal? customerPoint)
		{
			decimal? givenPoint = NumberUtil.getPointAfterRound(money*pointExchangeMoney.PointExchangeAmount/pointExchangeMoney.AmountToExchange);
			if (givenPoint < customerPoint)
			{
				return givenPoint;
			}
			
			return customerPoint;
		}
		
		/// <summary>
		/// Returns null when there is no rule, exchange is not enabled as 1, or the exchange type
		/// is not POINT_EXCHANGE_MONEY. It also returns null when no tier matches or the ratio has
		/// a zero side. When the tier list is empty, the rule's own ratio is used, with null values
		/// read as zero.
		/// </summary>
		private PointExchangeMoney getPointExchangeMoney(CustomerPointRule customerPointRule, decimal? customerPoint, decimal? totalAmount, IList<CustomerPointExchangeAmount> customerPointExchangeAmount)
		{
			if (customerPointRule == null)
			{
				return null;
			}
			
			if (customerPointRule.EnablePointExchange != 1 || !(customerPointRule.PointExchangeType == PointExchangeType.POINT_EXCHANGE_MONEY))
			{
				return null;
			}
			
			PointExchangeMoney pointExchangeMoney = null;
			if (customerPointExchangeAmount.Count > 0)
			{
				CustomerPointExchangeAmount pointExchangeAmount = getCustomerPointExchangeAmount(customerPointRule, customerPoint, totalAmount, customerPointExchangeAmount);
				if (pointExchangeAmount != null)
				{
					pointExchangeMoney = new PointExchangeMoney{PointExchangeAmount = pointExchangeAmount.PointExchangeAmount, AmountToExchange = pointExchangeAmount.AmountToExchange, AmountExchangeMode = pointExchangeAmount.AmountExchangeMode, MaxPercentage = pointExchangeAmount.MaxPercentage, ShortfallExchangeable = customerPointRule.ShortfallExchangeable, CalculateRule = customerPointRule.CalculateRule, MaxExchangePointOnce = customerPointRule.MaxExchangePointOnce};
				}
			}
			else
			{
				pointExchangeMoney = new PointExchangeMoney{PointExchangeAmount = customerPointRule.PointExchangeAmount.GetValueOrDefault(), AmountToExchange = customerPointRule.AmountToExchange.GetValueOrDefault(), AmountExchangeMode = customerPointRule.AmountExchangeMode, MaxPercentage = customerPointRule.MaxPercentage, ShortfallExchangeable = customerPointRule.ShortfallExchangeable, CalculateRule = customerPointRule.CalculateRule, MaxExchangePointOnce = customerPointRule.MaxExchangePointOnce};
			}
			
			// Rejecting zero values here keeps the divisions by PointExchangeAmount and
			// AmountToExchange in getEquivalentMoney and getEquivalentPoint from dividing by zero.
			if (pointExchangeMoney == null || pointExchangeMoney.PointExchangeAmount == decimal.Zero || pointExchangeMoney.AmountToExchange == decimal.Zero)
			{
				return null;
			}
			
			// When ShortfallExchangeable is 0, a balance below one full block of
			// PointExchangeAmount points cannot be exchanged at all.
			if (customerPointRule.ShortfallExchangeable == 0 && customerPoint.GetValueOrDefault().CompareTo(pointExchangeMoney.PointExchangeAmount) < 0)
			{
				return null;
			}
			
			return pointExchangeMoney;
		}
		
		/// <summary>
		/// Picks the first tier, in list order, whose point threshold the balance meets. Under
		/// CalculateRule 1 the tier's AmountToExchange must also fit within the basket total.
		/// </summary>
		private CustomerPointExchangeAmount getCustomerPointExchangeAmount(CustomerPointRule customerPointRule, decimal? customerPoint, decimal? totalAmount, IList<CustomerPointExchangeAmount> customerPointExchangeAmount)
		{
			foreach (CustomerPointExchangeAmount customerPointExchangeAmountVo in customerPointExchangeAmount)
			{
				if (customerPoint.GetValueOrDefault().CompareTo(customerPointExchangeAmountVo.PointExchangeAmount) < 0)
				{
					continue;
				}
				
				if (customerPointRule.CalculateRule == 1 && totalAmount < customerPointExchangeAmountVo.AmountToExchange)
				{
					continue;
				}
				
				return customerPointExchangeAmountVo;
			}
			
			// When no tier qualifies and shortfall exchange is not 0, the last tier in the list is
			// used regardless of its thresholds. Otherwise null is returned.
			if (customerPointRule.ShortfallExchangeable != 0)
			{
				return customerPointExchangeAmount[customerPointExchangeAmount.Count - 1];
			}
			
			return null;
		}
	}
	
}
