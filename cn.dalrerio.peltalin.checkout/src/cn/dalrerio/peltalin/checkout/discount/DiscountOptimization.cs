/*
 * Answers what-if questions about one finished DiscountResult by rerunning discount calculation on
 * the DiscountContext it carries: what the order costs with customer points or cash coupons
 * applied, which coupons or cash coupons would actually be used, and which coupon combinations fit
 * together. Most probes change a flag, coupon list or expected rule items on that shared context,
 * recalculate through DiscountService, then put the earlier value back. Because the context is
 * mutated in place, probes on the same context must not overlap. The two applying results are
 * computed once and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.domain;

namespace cn.dalrerio.peltalin.checkout.discount
{
	public class DiscountOptimization
	{

		private DiscountResult discountResult;

		/// <summary>
		/// Cached answer of ApplyingCustomerPoint; stays null until the property is first read.
		/// </summary>
		private DiscountResult applyingCustomerPointDiscountResult;

		private DiscountResult applyingCashCouponDiscountResult;

		private DiscountResult mostExpectingDiscountResult = null;

		public DiscountOptimization(DiscountResult discountResult)
		{
			this.discountResult = discountResult;
		}

		public virtual DiscountResult ApplyingCustomerPoint
		{
			get
			{
				if (this.applyingCustomerPointDiscountResult == null)
				{
					DiscountContext discountContext = discountResult.DiscountContext;
					// When points are already applied, or the customer has no positive balance (a
					// null balance counts as zero), the original result already is the answer and
					// no recalculation runs.
					if (discountContext.ApplyCustomerPoint)
					{
						this.applyingCustomerPointDiscountResult = discountResult;
					}
					else if (discountContext.Customer.Point.GetValueOrDefault() <= decimal.Zero)
					{
						this.applyingCustomerPointDiscountResult = discountResult;
					}
					else
					{
						// The flag is set only for this calculation; the finally block clears it
						// so the shared context is left unchanged even if the calculation throws.
						discountContext.ApplyCustomerPoint = true;
						try
						{
							this.applyingCustomerPointDiscountResult = DiscountService.Instance.calculateDiscount(discountContext);
						}
						finally
						{
							discountContext.ApplyCustomerPoint = false;
						}
					}
				}
				return this.applyingCustomerPointDiscountResult;
			}
		}

		public virtual List<CouponResult> getPotentialCouponCodes(IList<Coupon> coupons)
		{
			// An empty coupon list returns an empty result without touching the context.
			if (coupons.Count <= 0)
			{
				return new List<CouponResult>();
			}
			DiscountContext discountContext = discountResult.DiscountContext;
			IList<Coupon> originalCoupons = discountContext.DiscountCredential.Coupons;
			// The candidate coupons go on the credential before attachBeforeCalculate and handler
			// setup so those steps see them; the caller's list is restored before returning.
			discountContext.DiscountCredential.Coupons = coupons;
			DiscountService.Instance.attachBeforeCalculate(discountContext);
			discountContext.HandlerContext = DiscountRegistrator.Instance.initDiscountHandlerContext(discountContext);
			discountContext.HandlerContext.initChoosePromotionHandlers(discountContext, true);
			// Outcomes are keyed by promotion rule Uid, so coupons of the same rule are calculated
			// once. Example: coupons A and B both for rule 7; A is calculated, and if A was used B
			// receives a copy of A's totals, otherwise B is skipped as well.
			Dictionary<long, CouponResult> couponResultByRuleUid = new Dictionary<long, CouponResult>();
			List<CouponResult> couponResults = new List<CouponResult>();
			foreach (Coupon coupon in coupons)
			{
				PromotionCoupon promotionCoupon = coupon.PromotionCoupon;
				if (promotionCoupon == null)
				{
					continue;
				}
				PromotionRule promotionRule = promotionCoupon.PromotionRule;
				if (promotionRule == null)
				{
					continue;
				}
				if (couponResultByRuleUid.TryGetValue(promotionRule.Uid, out var output))
				{
					if (output.Coupon != null)
					{
						CouponResult couponResult = new CouponResult(coupon);
						couponResult.TotalMoney = output.TotalMoney;
						couponResult.TotalAmountAfterDiscountAppliedWithAdditionalPrice = output.TotalAmountAfterDiscountAppliedWithAdditionalPrice;
						couponResults.Add(couponResult);
					}
					continue;
				}
				// Each coupon is calculated on its own, so a coupon is reported only when it is
				// used by itself.
				discountContext.DiscountCredential.Coupons = new List<Coupon> { coupon };
				DiscountResult discountResult = DiscountService.Instance.calculateWithRules(discountContext);
				DiscountService.Instance.attachAfterCalculate(discountContext, discountResult);
				if (discountResult.UsedCouponCodes.Count > 0)
				{
					CouponResult couponResult2 = new CouponResult(coupon);
					couponResult2.TotalMoney = discountResult.getTotalMoney(null);
					couponResult2.TotalAmountAfterDiscountAppliedWithAdditionalPrice = discountResult.TotalAmountAfterDiscountAppliedWithAdditionalPrice;
					couponResultByRuleUid[promotionRule.Uid] = couponResult2;
					couponResults.Add(couponResult2);
				}
				else
				{
					// A result with no coupon marks the rule as tried and not used, which makes
					// later coupons of that rule skip.
					couponResultByRuleUid[promotionRule.Uid] = new CouponResult((Coupon)null);
				}
			}
			discountContext.DiscountCredential.Coupons = originalCoupons;
			return couponResults;
		}

		public virtual List<CombineResult> getCombineCouponRules(IList<Coupon> coupons)
		{
			if (coupons.Count <= 0)
			{
				return new List<CombineResult>();
			}
			DiscountContext discountContext = discountResult.DiscountContext;
			IList<Coupon> originalCoupons = discountContext.DiscountCredential.Coupons;
			discountContext.DiscountCredential.Coupons = coupons;
			DiscountService.Instance.attachBeforeCalculate(discountContext);
			List<ExpectedMatchingRuleItem> list = new List<ExpectedMatchingRuleItem>();
			// The expected items are built from the given coupons so that combination selection
			// works from those coupons' rules.
			DiscountExpectation.Instance.addPromotionCouponForceExpecting(discountContext, list);
			IList<ExpectedMatchingRuleItem> expectedRuleItems = discountContext.ExpectedRule.ExpectedRuleItems;
			// The expected items are swapped for coupon-forced ones only while combinations are
			// selected, then restored after the loop below. An exception here skips that restore.
			discountContext.ExpectedRule.ExpectedRuleItems = list;
			List<CombineResult> combineExpectedRules = DiscountSelector.Instance.getCombineExpectedRules(discountContext);
			foreach (CombineResult combineResult in combineExpectedRules)
			{
				foreach (ExpectedMatchingRuleItem expectedItem in combineResult.ExpectedItems)
				{
					// For each expected item, the first coupon whose rule Uid matches is attached
					// and the search stops, so one coupon is added per matching item even when
					// several coupons share that rule.
					foreach (Coupon coupon in coupons)
					{
						PromotionCoupon promotionCoupon = coupon.PromotionCoupon;
						if (promotionCoupon == null)
						{
							continue;
						}
						PromotionRule promotionRule = promotionCoupon.PromotionRule;
						if (promotionRule != null)
						{
							if (promotionRule.Uid == expectedItem.RuleUid)
							{
								combineResult.PromotionCoupons.Add(promotionCoupon);
								break;
							}
						}
					}
				}
			}
			discountContext.ExpectedRule.ExpectedRuleItems = expectedRuleItems;
			// The caller's coupon list is put back after the expected items, leaving the context
			// as it was before the call.
			discountContext.DiscountCredential.Coupons = originalCoupons;
			return combineExpectedRules;
		}

		public virtual SceneMarketingRuleMatchResult SceneMarketingRuleMatchedBasketItems
		{
			get
			{
				// Built fresh on every read with no caching, from the original context and the
				// coupon codes the original result used.
				SceneMarketingRuleContext context = new SceneMarketingRuleContext();
				context.UserId = discountResult.DiscountContext.UserId;
				context.DiscountDate = discountResult.DiscountContext.DiscountDate;
				context.BasketItems = discountResult.DiscountContext.Basket.BasketItems;
				context.UsedCouponCodes = discountResult.UsedCouponCodes;
				context.Paymethods = discountResult.DiscountContext.Paymethods;

				return SceneMarketingCalculator.Instance.calculate(context);
			}
		}

		public virtual DiscountResult ApplyingCashCoupon
		{
			get
			{
				if (this.applyingCashCouponDiscountResult == null)
				{
					DiscountContext discountContext = discountResult.DiscountContext;
					// Skips recalculation when cash coupons are already applied or none are on the
					// credential; otherwise applies them for one calculation and clears the flag
					// in finally.
					if (discountContext.DiscountCredential.ApplyCashCoupon)
					{
						this.applyingCashCouponDiscountResult = discountResult;
					}
					else if (discountContext.DiscountCredential.CashCoupons.Count == 0)
					{
						this.applyingCashCouponDiscountResult = discountResult;
					}
					else
					{
						discountContext.DiscountCredential.ApplyCashCoupon = true;
						try
						{
							this.applyingCashCouponDiscountResult = DiscountService.Instance.calculateDiscount(discountContext);
						}
						finally
						{
							discountContext.DiscountCredential.ApplyCashCoupon = false;
						}
					}
				}
				return this.applyingCashCouponDiscountResult;
			}
		}

		/// <summary>
		/// Tries each cash coupon alone: its code is added to the credential, a full calculation
		/// runs, and the code is kept if the result lists it as used.
		/// </summary>
		public virtual IList<string> getPotentialCashCouponCodes(IList<CashCoupon> cashCoupons)
		{
			IList<string> list = new List<string>();
			DiscountContext discountContext = discountResult.DiscountContext;
			foreach (CashCoupon cashCoupon in cashCoupons)
			{
				try
				{
					discountContext.DiscountCredential.addCashCouponCode(cashCoupon.CashCouponRuleUid, cashCoupon.Code, cashCoupon.ExpiredDate);
					DiscountResult discountResult = DiscountService.Instance.calculateDiscount(discountContext);
					if (discountResult.UsedCashCouponCodes.Contains(cashCoupon.Code))
					{
						list.Add(cashCoupon.Code);
					}
				}
				finally
				{
					// Removal in finally returns the credential to its earlier set of cash coupons
					// before the next candidate, even when the calculation throws.
					discountContext.DiscountCredential.removeCashCouponCode(cashCoupon.CashCouponRuleUid, cashCoupon.Code);
				}
			}
			return list;
		}
	}
}
