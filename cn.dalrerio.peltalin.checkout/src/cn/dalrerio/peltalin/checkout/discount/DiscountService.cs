/*
 * Provides the single entry point for checkout discount calculation. calculateDiscount first
 * enriches the context with the tax rate, coupons and cards loaded through the data provider. It
 * then builds the handler context and runs three handler groups into one DiscountResult. It
 * finishes with merge or split and a final calculator. The other public methods run only the
 * handlers of one model type, to report customer point use, point exchange money or pass products.
 * A stop flag on the context is checked between steps and raises StopCalculateException.
 */
namespace cn.dalrerio.peltalin.checkout.discount
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using cn.dalrerio.peltalin.checkout.data;
	using cn.dalrerio.peltalin.checkout.discount.handler;
	using cn.dalrerio.peltalin.checkout.discount.rule;
	using cn.dalrerio.peltalin.checkout.domain;
	using cn.dalrerio.peltalin.checkout.vo;


	public class DiscountService
	{
		/// <summary>
		/// Created eagerly when the type is first used; the private constructor leaves this as the
		/// only instance.
		/// </summary>
		private static DiscountService instance = new DiscountService();

		public static DiscountService Instance
		{
			get
			{
				return instance;
			}
		}

		private DiscountService()
		{
		}

		public virtual void setEffectDiscountRules(DiscountContext context)
		{
			DiscountSelector.Instance.setEffectDiscountRules(context);
		}

		public virtual ExpectedMatchingRule getEnableDiscountRules(DiscountContext context)
		{
			return DiscountSelector.Instance.getEnableDiscountRules(context);
		}

		/// <summary>
		/// Runs the handlers of the given model type into a fresh result, then sums point money and
		/// points over each discounted item's composites, treating null as 0. Example: composites
		/// (2.5, 25) and (null, 10) add 2.5 money and 35 points, and the item is listed.
		/// </summary>
		public CustomerPointUseResult getCustomerPointUseResult(DiscountModelType discountModelType, DiscountContext context)
		{
			CustomerPointUseResult result = new CustomerPointUseResult();
			IList<DiscountHandler> handlers = DiscountRegistrator.Instance.getDiscountHandlers(context, discountModelType);
			// With no handlers, an empty result comes back and the context's HandlerContext is
			// left untouched.
			if (!(handlers.Count > 0))
			{
				return result;
			}
			// Overwrites any HandlerContext already on the caller's context.
			context.HandlerContext = DiscountRegistrator.Instance.initDiscountHandlerContext(context);
			DiscountResult discountResult = new DiscountResult(context);
			foreach (DiscountHandler handler in handlers)
			{
				handler.calculate(discountResult, true);
			}
			foreach (BasketItem basketItem in discountResult.DiscountBasketItems)
			{
				decimal moneyFromCustomerPoint = 0;
				decimal customerPoint = 0;
				foreach (DiscountComposite discountComposite in basketItem.DiscountComposites)
				{
					moneyFromCustomerPoint += discountComposite.MoneyFromCustomerPoint.GetValueOrDefault();
					customerPoint += discountComposite.CustomerPoint.GetValueOrDefault();
				}
				// Any non-zero sum counts, so an item whose sums are negative is also listed.
				if (moneyFromCustomerPoint != 0 || customerPoint != 0)
				{
					result.DeductMoney = result.DeductMoney + moneyFromCustomerPoint;
					result.UsePoint = result.UsePoint + customerPoint;
					result.BasketItems.Add(basketItem);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns 0 when no exchange handler is registered; otherwise returns the result's applied
		/// point money after all the handlers have run.
		/// </summary>
		public decimal? getExchangeMoneyByCustomerPoint(DiscountContext context)
		{
			IList<DiscountHandler> handlers = DiscountRegistrator.Instance.getDiscountHandlers(context, DiscountModelType.CUSTOMER_POINT_EXCHANGE_MONEY);
			if (!(handlers.Count > 0))
			{
				return 0;
			}
			context.HandlerContext = DiscountRegistrator.Instance.initDiscountHandlerContext(context);
			DiscountResult discountResult = new DiscountResult(context);
			foreach (DiscountHandler handler in handlers)
			{
				handler.calculate(discountResult, true);
			}
			return discountResult.AppliedMoneyFromCustomerPoint;
		}

		public List<PromotionRule> getAvailablePromotionRules(int userId, DateTime discountDate)
		{
			// DateTime.Date drops the time of day, so rules are fetched for the whole calendar
			// day.
			return DataProviderManager.DataProvider.getPromotionRules(userId, discountDate.Date, null);
		}

		public virtual DiscountResult calculateDiscount(DiscountContext context)
		{
			// An empty basket skips logging, enrichment and every handler.
			if (context.Basket.BasketItems.Count == 0)
			{
				return new DiscountResult(context);
			}
			if (needLogged(context))
			{
				logData(context);
			}
			// 优惠计算的前置准备操作
			attachBeforeCalculate(context);
			context.HandlerContext = DiscountRegistrator.Instance.initDiscountHandlerContext(context);
			if (context.IsStopCalculate)
			{
				throw new StopCalculateException();
			}
			// 第一阶段 : 初始化促销活动处理器
			context.HandlerContext.initNormalPromotionHandlers(context);
			// 第二阶段 : 计算优惠金额
			DiscountResult discountResult = calculateWithRules(context);
			if (context.IsStopCalculate)
			{
				throw new StopCalculateException();
			}
			// 第三阶段 : 优惠最终处理操作
			attachAfterCalculate(context, discountResult);

			return discountResult;
		}

		private bool needLogged(DiscountContext context)
		{
			string key = "requireLog";
			// Reads the requireLog entry from the property bag, defaulting to false when it is
			// absent.
			return (bool) context.PropertyBag.getProperty(key, false);
		}

		private void logData(object data)
		{
			DataProviderManager.DataProvider.logData(data);
		}

		/// <summary>
		/// 优惠计算
		/// </summary>
		/// <param name="context"> </param>
		/// <returns> </returns>
		public DiscountResult calculateWithRules(DiscountContext context)
		{
			DiscountResult discountResult = new DiscountResult(context);
			// 促销规则计算优惠金额
			foreach (DiscountHandler handler in context.HandlerContext.BeforeAdjustableHandlers)
			{
				if (context.IsStopCalculate)
				{
					throw new StopCalculateException();
				}
				handler.calculate(discountResult, true);
			}

			// 用于较正的促销活动处理
			if (context.HandlerContext.AdjustableHandlers.Count > 0)
			{
				// 获取强制 期望 处理
				IList<ExpectedMatchingRuleItem> orginalExpectedRuleItems = context.ExpectedRule.ExpectedRuleItems;

				//是否启用强制 可能性 检查
				ExpectDiscountContext expectContext = DiscountExpectation.Instance.getForceExpectContext(context, discountResult);
				// Forced expectation items go first, followed by the caller's original items; the
				// combined list is visible to the adjustable handlers only.
				List<ExpectedMatchingRuleItem> expectedRuleItems = new List<ExpectedMatchingRuleItem>(expectContext.ExpectedRuleItems);
				expectedRuleItems.AddRange(orginalExpectedRuleItems);

				context.ExpectedRule.ExpectedRuleItems = expectedRuleItems;
				CustomerPromotionPretreator customerPromotionPretreator = new CustomerPromotionPretreator();
				// Inserting at 0 and then 1 puts the customer promotion pretreator first and the
				// expectation pretreator second, ahead of any pretreators already in the chain.
				discountResult.PretreatCalculator.addDiscountPretreator(0, customerPromotionPretreator);

				ExpectDiscountPretreator expectDiscountPretreator = new ExpectDiscountPretreator(expectContext);
				discountResult.PretreatCalculator.addDiscountPretreator(1, expectDiscountPretreator);
				foreach (DiscountHandler handler in context.HandlerContext.AdjustableHandlers)
				{
					if (context.IsStopCalculate)
					{
						throw new StopCalculateException();
					}
					handler.calculate(discountResult, true);
				}
				// The original list is restored only when the loop finishes; a
				// StopCalculateException thrown inside it leaves the combined list on the context.
				context.ExpectedRule.ExpectedRuleItems = orginalExpectedRuleItems;
			}

			// 后添加固定优惠处理优惠抵扣金额信息
			foreach (DiscountHandler handler in context.HandlerContext.AfterAdjustableHandlers)
			{
				if (context.IsStopCalculate)
				{
					throw new StopCalculateException();
				}
				handler.calculate(discountResult, true);
			}
			return discountResult;
		}

		public void attachAfterCalculate(DiscountContext context, DiscountResult result)
		{
			result.mergeOrSplit();
			// Caching is switched on only after merge or split, just before the final calculator
			// reads the result.
			result.IsOpenCache = true;
			FinaDiscountCalculator calculator = new FinaDiscountCalculator(context, result);
			calculator.calculate();
		}

		/// <summary>
		/// The steps run in this order; initDiscounted on each basket item comes last, after every
		/// credential has its rules attached.
		/// </summary>
		public void attachBeforeCalculate(DiscountContext context)
		{
			/// <summary>
			/// 获取含税费率
			/// </summary>
			attachTaxFeeRate(context);

			/// <summary>
			/// 附加促销券信息
			/// </summary>
			attachPromotionCoupons(context);

			/// <summary>
			/// 附加次卡信息
			/// </summary>
			attachShoppingCards(context);

			/// <summary>
			/// 附加享消卡信息
			/// </summary>
			attachCustomerPrivilegeCards(context);

			/// <summary>
			/// 附加代金券信息
			/// </summary>
			attachCashCoupons(context);

			/// <summary>
			/// 优惠结果附加到购物车上
			/// </summary>
			attachBasketItem(context);
		}

		private void attachTaxFeeRate(DiscountContext context)
		{
			// A null or zero context rate changes nothing. Otherwise only items without a rate get
			// it. Example: with a context rate of 0.06, an item with a null rate gets 0.06, while
			// an item with 0.13 keeps 0.13.
			if (!context.TaxFeeRate.HasValue || context.TaxFeeRate.GetValueOrDefault().CompareTo(decimal.Zero) == 0)
			{
				return;
			}
			if (context.Basket.BasketItems.Count == 0)
			{
				return;
			}
			foreach (BasketItem basketItem in context.Basket.BasketItems)
			{
				if (!basketItem.TaxFeeRate.HasValue)
				{
					basketItem.TaxFeeRate = context.TaxFeeRate;
				}
			}
		}

		private void attachPromotionCoupons(DiscountContext context)
		{
			IList<long> promotionCouponUids = context.DiscountCredential.Coupons.Select(it => it.PromotionCouponUid).ToList();
			if (!(promotionCouponUids.Count > 0))
			{
				return;
			}
			IDictionary<long, PromotionCoupon> couponMap = new Dictionary<long, PromotionCoupon>();
			IList<PromotionCoupon> promotionCoupons = getPromotionCoupons(context, promotionCouponUids);
			foreach (PromotionCoupon promotionCoupon in promotionCoupons)
			{
				// Duplicate Uids keep the last loaded coupon.
				couponMap[promotionCoupon.Uid] = promotionCoupon;
			}
			foreach (Coupon coupon in context.DiscountCredential.Coupons)
			{
				PromotionCoupon promotionCoupon;
				// Coupons with no loaded match keep whatever PromotionCoupon they already had.
				if (couponMap.TryGetValue(coupon.PromotionCouponUid, out promotionCoupon))
				{
					coupon.PromotionCoupon = promotionCoupon;
				}
			}
		}

		private void attachShoppingCards(DiscountContext context)
		{
			IList<long> shoppingCardRuleUids = context.DiscountCredential.ShoppingCards.Select(it => it.ShoppingCardRuleUid).ToList();
			if (!(shoppingCardRuleUids.Count > 0))
			{
				return;
			}
			IDictionary<long, ShoppingCardRule> _shoppingCardRuleMap = new Dictionary<long, ShoppingCardRule>();
			IList<ShoppingCardRule> shoppingCardRules = DataProviderManager.DataProvider.getShoppingCardRules(context.UserId, context.DiscountDate.Date, null);
			foreach (ShoppingCardRule shoppingCardRule in shoppingCardRules)
			{
				_shoppingCardRuleMap[shoppingCardRule.Uid] = shoppingCardRule;
			}

			IList<ShoppingCard> shoppingCards = context.DiscountCredential.ShoppingCards;
			// Walks backwards so that removing a card does not shift the cards still to be
			// visited.
			for (int i = shoppingCards.Count - 1;i >= 0;i--)
			{
				ShoppingCard shoppingCard = shoppingCards[i];
				ShoppingCardRule _shoppingCardRule = null;
				if (_shoppingCardRuleMap.TryGetValue(shoppingCard.ShoppingCardRuleUid, out _shoppingCardRule))
				{
					shoppingCard.ShoppingCardRule = _shoppingCardRule;
				}
				else
				{
					// Unlike cash coupons, a shopping card whose rule was not loaded for that day
					// is dropped from the credential list.
					shoppingCards.Remove(shoppingCard);
				}
			}
		}

		private void attachCustomerPrivilegeCards(DiscountContext context)
		{
			IList<CustomerPrivilegeCard> customerPrivilegeCards = context.DiscountCredential.CustomerPrivilegeCards;
			if (!(customerPrivilegeCards.Count > 0))
			{
				return;
			}
			for (int i = customerPrivilegeCards.Count - 1;i >= 0;i--)
			{
				CustomerPrivilegeCard privilegeCard = customerPrivilegeCards[i];
				// Walks the items backwards so that RemoveAt(j) does not skip the next item. Only
				// PROMOTION items cause a lookup by target rule uid, with no date filter. The
				// first rule found is attached, and an item whose lookup finds no rule is removed.
				for (int j = privilegeCard.items.Count - 1;j >= 0;j--)
				{
					CustomerPrivilegeCardItem privilegeCardItem = privilegeCard.items[j];
					if (privilegeCardItem.type != (int)CustomerPrivilegeCardItemType.PROMOTION)
					{
						continue;
					}
					IList<PromotionRule> promotionRules = DataProviderManager.DataProvider.getPromotionRules(context.UserId, null, privilegeCardItem.targetRuleUid);
					if (promotionRules != null && promotionRules.Count > 0)
					{
						privilegeCardItem.promotionRule = promotionRules[0];
					}
					else
					{
						privilegeCard.items.RemoveAt(j);
					}
				}
			}
		}

		private void attachCashCoupons(DiscountContext context)
		{
			IList<long> cashCouponRuleUids = context.DiscountCredential.CashCoupons.Select(it => it.CashCouponRuleUid).ToList();
			if (!(cashCouponRuleUids.Count > 0))
			{
				return;
			}
			IDictionary<long, CashCouponRule> cashCouponRuleMap = new Dictionary<long, CashCouponRule>();
			IList<CashCouponRule> cashCouponRules = DataProviderManager.DataProvider.getCashCouponRules(context.UserId, context.DiscountDate.Date, null);
			foreach (CashCouponRule cashCouponRule in cashCouponRules)
			{
				cashCouponRuleMap[cashCouponRule.Uid] = cashCouponRule;
			}
			foreach (CashCoupon cashCoupon in context.DiscountCredential.CashCoupons)
			{
				CashCouponRule cashCouponRule = null;
				// Cash coupons without a matching rule stay in the list with their rule unchanged.
				if (cashCouponRuleMap.TryGetValue(cashCoupon.CashCouponRuleUid, out cashCouponRule))
				{
					cashCoupon.CashCouponRule = cashCouponRule;
				}
			}
		}

		private void attachBasketItem(DiscountContext context)
		{
			foreach (BasketItem basketItem in context.Basket.BasketItems)
			{
				basketItem.initDiscounted();
			}
		}

		public virtual IList<PassProduct> getAvailablePassProducts(DiscountContext context)
		{
			IList<DiscountHandler> handlers = DiscountRegistrator.Instance.getDiscountHandlers(context, DiscountModelType.CUSTOMER_PASS_PRODUCT_DISCOUNT);
			foreach (DiscountHandler handler in handlers)
			{
				// Returns the pass products of the first handler whose rule is a
				// CustomerPassProductDiscountRule; an empty list comes back if none matches.
				if (handler.DiscountRule is CustomerPassProductDiscountRule)
				{
					CustomerPassProductDiscountRule passRule = handler.DiscountRule as CustomerPassProductDiscountRule;
					return passRule.getAvailablePassProducts(context);
				}
			}
			return new List<PassProduct>();
		}

		public virtual IList<long?> getPromotionProductUids(int? userId, long promotionCouponUid)
		{
			return DataProviderManager.DataProvider.getPromotionProductUids(userId, promotionCouponUid);
		}

		public IList<PromotionCoupon> getPromotionCoupons(DiscountContext context, IList<long> promotionCouponUids)
		{
			// The cast requires the provider to return a List<PromotionCoupon>, since AddRange is
			// called on it below.
			List<PromotionCoupon> promotionCoupons = (List<PromotionCoupon>) DataProviderManager.DataProvider.getPromotionCoupons(context.UserId, context.DiscountDate.Date, null);
			IList<long> resultPromotionCouponUids = promotionCoupons.Select(it => it.Uid).ToList();
			// Uids not among the day's coupons are fetched one by one with no date filter, and
			// each is recorded so repeats are fetched once. Example: loaded {1,2} and request
			// [2,5,5] give one fetch, for 5.
			foreach (long promotionCouponUid in promotionCouponUids)
			{
				if (resultPromotionCouponUids.Contains(promotionCouponUid))
				{
					continue;
				}
				IList<PromotionCoupon> tempPromotionCoupons = DataProviderManager.DataProvider.getPromotionCoupons(context.UserId, null, promotionCouponUid);
				if (tempPromotionCoupons.Any())
				{
					promotionCoupons.AddRange(tempPromotionCoupons);
				}
				resultPromotionCouponUids.Add(promotionCouponUid);
			}
			return promotionCoupons;
		}
	}
}
