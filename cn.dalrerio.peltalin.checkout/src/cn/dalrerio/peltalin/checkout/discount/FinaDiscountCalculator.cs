/*
 * Turns part of each open-income promotion's discount into coupon income. For each configuration
 * whose coupon is open-income, the income is the coupon value times the number of used coupons,
 * capped at the total discount. That income is split across the discount composites in proportion
 * to their discount money. calComposite copies the original figures into the Busi fields, lowers
 * the discount by the income and passes the difference on to the basket item. Any such
 * configuration also turns on the result's cache flag.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount
{
	public class FinaDiscountCalculator
	{
		private DiscountContext context;
		private DiscountResult result;

		public FinaDiscountCalculator(DiscountContext context, DiscountResult result)
		{
			this.context = context;
			this.result = result;
		}

		public virtual void calculate()
		{
			bool openIncome = false;
			IList<DiscountConfiguration> configurations = result.getPromotionRuleConfigurationCount();
			foreach (DiscountConfiguration configuration in configurations)
			{
				if (configuration.Configuration.PromotionCoupon.isOpenIncome())
				{
					calConfiguration(configuration);
					openIncome = true;
				}
			}

			if (openIncome)
			{
				result.IsOpenCache = true;
			}
		}

		private void calConfiguration(DiscountConfiguration credential)
		{

			decimal? totalDiscountMoney = getTotalDiscountMoney(credential);
			decimal? totalCouponMoney = getTotalCouponMoney(credential, totalDiscountMoney);

			decimal? currentMoney = totalCouponMoney;
			decimal? tempDiscountMoney = totalDiscountMoney;
			foreach (DiscountCompositeGroup discountCompositeGroup in credential.DiscountCompositeGroups)
			{
				foreach (DiscountComposite discountComposite in discountCompositeGroup.DiscountComposites)
				{
					// When the remaining discount equals this composite's money, as it does for
					// the last one, the composite takes all leftover income so rounding loses
					// nothing; e.g. discounts 10 and 20 with income 10 give 10×10/30 rounded, then
					// 10 minus that.
					if (tempDiscountMoney == discountComposite.DiscountMoney)
					{
						calComposite(discountComposite, currentMoney);
					}
					else
					{
						decimal? compositeDiscountMoney = discountComposite.DiscountMoney;
						// A zero total discount gives zero income instead of dividing by zero.
						decimal? realIncomeMoney = (totalDiscountMoney == 0) ? 0 : NumberUtil.getMoneyAfterRound(totalCouponMoney * discountComposite.DiscountMoney / totalDiscountMoney);
						calComposite(discountComposite, realIncomeMoney);
						tempDiscountMoney = tempDiscountMoney - compositeDiscountMoney;
						currentMoney = currentMoney - realIncomeMoney;
					}
				}
			}
		}

		private decimal? getTotalCouponMoney(DiscountConfiguration credential, decimal? totalDiscountMoney)
		{
			int count = credential.getUsedCouponDiscountMoneys().Keys.Count;
			decimal? couponMoney = credential.Configuration.PromotionCoupon.CouponIncomeValue * count;
			// e.g. 2 used coupons at 15 give 30, which is cut to 25 when the total discount is 25.
			if (couponMoney > totalDiscountMoney)
			{
				couponMoney = totalDiscountMoney;
			}
			return couponMoney;
		}

		private decimal? getTotalDiscountMoney(DiscountConfiguration credential)
		{
			decimal? totalDiscountMoney = decimal.Zero;
			foreach (DiscountCompositeGroup discountCompositeGroup in credential.DiscountCompositeGroups)
			{
				totalDiscountMoney = totalDiscountMoney + discountCompositeGroup.getTotalDiscountMoney();
			}
			return totalDiscountMoney;
		}

		private void calComposite(DiscountComposite discountComposite, decimal? couponMoney)
		{
			discountComposite.IsOpenIncome = true;
			discountComposite.BusiDiscountMoney = discountComposite.DiscountMoney;
			discountComposite.BusiDiscountPrice = discountComposite.DiscountPrice;
			discountComposite.BusiDiscount = discountComposite.Discount;

			discountComposite.DiscountMoney = discountComposite.BusiDiscountMoney - couponMoney;
			discountComposite.DiscountPrice = NumberUtil.getPriceAfterRound((discountComposite.DiscountMoney) / discountComposite.Quantity);

			// Discount becomes the income as a percentage of the original discount money, or 100
			// when that money is zero; e.g. 20 original and 5 income give DiscountMoney 15,
			// Discount 25 and a change of -5 passed to shareDiscount.
			discountComposite.Discount = discountComposite.BusiDiscountMoney == 0 ? new decimal(100) : NumberUtil.getRateAfterRound((couponMoney / discountComposite.BusiDiscountMoney) * 100);

			discountComposite.BasketItem.shareDiscount(discountComposite.DiscountMode, discountComposite.SubjectType, discountComposite.DiscountMoney - discountComposite.BusiDiscountMoney, discountComposite.DiscountPrice - discountComposite.BusiDiscountPrice);
		}
	}
}
