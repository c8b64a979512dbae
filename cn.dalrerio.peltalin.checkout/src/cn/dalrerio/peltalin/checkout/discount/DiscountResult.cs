/*
 * Keeps a working list of basket items taken from the DiscountContext's basket and answers every
 * total, fee, rounding, coupon, card and point question from that list. The constructor hands this
 * instance to its helper calculators so they read the same state, then initDiscounted builds the
 * list. Most usage queries go through getDiscountCompositeGroups and then
 * getPromotionRuleConfigurationCount, which groups composites by rule configuration. While
 * IsOpenCache is true those grouped results, and a few derived from them, are kept and reused. The
 * pay-fee calculation runs at most once, on the first request for shopping-card or prepaid-card
 * results.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.util;
using System.Linq;

namespace cn.dalrerio.peltalin.checkout.discount
{

	public class DiscountResult
	{

		private DiscountContext discountContext;
		private CouponPuncher couponPuncher;
		private DiscountOptimization discountOptimization;
		private CustomerPointCalculator customerPointCalculator;

		private DiscountPretreatCalculator pretreatCalculator;
		private PayFeeCalculation payFeeCalculation;

		/// <summary>
		/// Switches memoization on for compositeGroups, credentials, expectedItems,
		/// unusedCouponReasons and privilegeCards; when false, each of those getters recomputes on
		/// every call and overwrites its field.
		/// </summary>
		private bool isOpenCache;

		private PropertyBag propertyBag = new PropertyBag();
		/// <summary>
		/// Starts as an empty list, so every total sums to zero when initDiscounted returns early
		/// for an empty basket.
		/// </summary>
		private IList<BasketItem> discountBasketItems = new List<BasketItem>();

		private List<DiscountCompositeGroup> compositeGroups;
		private List<DiscountConfiguration> credentials;

		/// <summary>
		/// Shared by getShoppingCardUseMoney and getPrepaidCardUseMoney, so whichever is called
		/// first runs payFeeCalculation.calculate for both, and no later call runs it again.
		/// </summary>
		private bool isPayFeeCal = false;

		/// <summary>
		/// Set by AssignDiscountRule while the rule it assigns runs.
		/// </summary>
		public bool PriorExpected { get; set; }

		/// <summary>
		/// Field initializers have already run, so each helper is constructed while
		/// discountBasketItems is still the empty list; initDiscounted comes last and replaces it
		/// once all helpers exist.
		/// </summary>
		public DiscountResult(DiscountContext discountContext)
		{
			this.discountContext = discountContext;
			this.couponPuncher = new CouponPuncher(this);
			this.customerPointCalculator = new CustomerPointCalculator(this);
			this.discountOptimization = new DiscountOptimization(this);
			this.pretreatCalculator = new DiscountPretreatCalculator(this);
			this.payFeeCalculation = new PayFeeCalculation(discountContext, this);
			initDiscounted();
		}


		/// <summary>
		/// Only turning the cache on clears the stored results, whether or not it was already on,
		/// so the first cached read recomputes from the current items. Turning it off leaves the
		/// fields in place, but the getters then skip them.
		/// </summary>
		public bool IsOpenCache
		{
			get
			{
				return this.isOpenCache;
			}
			set
			{
				this.isOpenCache = value;
				if (this.isOpenCache)
				{
					compositeGroups = null;
					credentials = null;
					expectedItems = null;
					unusedCouponReasons = null;
					privilegeCards = null;
				}
			}
		}

		/// <summary>
		/// Replaces the calculator created in the constructor with this instance; the new one is
		/// not given this DiscountResult by this setter.
		/// </summary>
		public DiscountPretreatCalculator PretreatCalculator
		{
			set
			{
				this.pretreatCalculator = value;
			}
			get
			{
				return this.pretreatCalculator;
			}
		}


		/// <summary>
		/// The setter re-initializes the rule filter with the new list, as initDiscounted does.
		/// mergeOrSplit assigns the field directly, so its result does not pass through this call.
		/// </summary>
		public virtual IList<BasketItem> DiscountBasketItems
		{
			set
			{
				this.discountBasketItems = value;
				if (discountContext.HandlerContext != null)
				{
					discountContext.HandlerContext.RuleFilter.initBasketItems(discountBasketItems);
				}
			}
			get
			{
				return this.discountBasketItems;
			}
		}

		private Coupon punchCoupon;


		/// <summary>
		/// Reading the getter calls couponPuncher.punch() before returning, so every read repeats
		/// the punch and has side effects; the setter only stores the coupon.
		/// </summary>
		public virtual Coupon PunchCoupon
		{
			set
			{
				this.punchCoupon = value;
			}
			get
			{
				// 添加对应的转换器之后可以直接进行打孔工作
				couponPuncher.punch();
				return punchCoupon;
			}
		}


		internal virtual CouponPuncher CouponPuncher
		{
			get
			{
				return couponPuncher;
			}
		}

		public virtual DiscountOptimization DiscountOptimization
		{
			get
			{
				return this.discountOptimization;
			}
		}

		public virtual DiscountContext DiscountContext
		{
			get
			{
				return this.discountContext;
			}
		}

		public virtual PropertyBag PropertyBag
		{
			get
			{
				return this.propertyBag;
			}
		}


		/// 
		/// <summary> * 初始化 BasketItem 折扣部分 *  *  </summary>
		/// 					
		public virtual void initDiscounted()
		{
			// 初始化
			if (discountContext.Basket.BasketItems.Count <= 0)
			{
				// With no basket items, the list stays as it was (empty at construction) and the
				// rule filter is never given items.
				return;
			}

			// 复制一份，否则会被改变修改掉
			this.discountBasketItems = BasketItemUtil.deepcopy(discountContext.Basket.BasketItems);

			// 初始化执行的折扣列表
			this.discountBasketItems = BasketItemUtil.mergeBasketItems(this, this.discountBasketItems);

			// resetFinaDiscount must run before basketItem.initDiscounted, because the item is
			// initialized from composite values that the reset has already replaced.
			foreach (BasketItem basketItem in discountBasketItems)
			{
				// 计算一部分折扣结果在之前的
				resetFinaDiscount(basketItem);
				// 商品折扣初始化之后，商品的状态就已经改变，用已经改变过的商品尝试匹配相关的规则
				basketItem.initDiscounted();
			}

			// HandlerContext may be null, in which case no rule filter is initialized.
			if (discountContext.HandlerContext != null)
			{
				discountContext.HandlerContext.RuleFilter.initBasketItems(discountBasketItems);
			}
		}

		/// <summary>
		/// 计算合并之前的折扣结果
		/// </summary>
		private void resetFinaDiscount(BasketItem basketItem)
		{
			foreach (DiscountComposite discountComposite in basketItem.DiscountComposites)
			{
				//The entry closing the profit.Since the sharing between MergeOrSplit and initDiscounted system slightly difference, so were considered special
				// 判断日记账的状态，确保计算之后的折扣结果
				if (discountComposite.IsOpenIncome)
				{
					basketItem.shareDiscount(discountComposite.DiscountMode, discountComposite.SubjectType, discountComposite.BusiDiscountMoney - discountComposite.DiscountMoney, discountComposite.BusiDiscountPrice - discountComposite.DiscountPrice);
					discountComposite.DiscountMoney = discountComposite.BusiDiscountMoney;
					discountComposite.DiscountPrice = discountComposite.BusiDiscountPrice;
					discountComposite.Discount = discountComposite.BusiDiscount;
				}
			}
		}


		/// <summary>
		/// 1. 合并相同的折扣到BasketComposite
		/// 2. 拆分相同的折扣到每个BasketItem </summary>
		/// 				
		public void mergeOrSplit()
		{
			if (discountContext.MergeOrSplitType == BasketItemDiscountMergeType.MERGE)
			{
				this.discountBasketItems = BasketItemUtil.mergeBasketItems(this, this.discountBasketItems);

			}
			else
			{
				// 此时打断折扣，此时折扣应该的求和方式
				this.discountBasketItems = BasketItemUtil.splitBasketItems(this, this.discountBasketItems);
			}
		}

		/// <summary>
		/// 计算折扣总金额
		/// </summary>
		public virtual decimal? TotalSurchargeDiscountAmount
		{
			get
			{
				decimal? total = decimal.Zero;
				decimal? beforeFeeIncludingTax = ServiceOriginalFeeWithTax;
				decimal? afterFeeIncludingTax = ServiceFeeWithTax;
				total = total + (beforeFeeIncludingTax - afterFeeIncludingTax);

				total = total + (getTotalOriginalMoneyWithTax(null) - getTotalOriginalMoney(null)
						- (getTotalMoneyWithTax(null) - getTotalMoney(null)));

				return total;
			}
		}

		/// <summary>
		/// 折扣之后的原始金额+附加费，金额计算扣掉当前折扣额
		/// </summary>
		public virtual decimal? TotalOriginalAmountAfterDiscountAppliedWithAdditionalPrice
		{
			get
			{
				decimal? total = TotalOriginalAmountAfterDiscountApplied;
				return total - BasketItemUtil.getRounding(discountContext, total);
			}
		}
		/// <summary>
		/// 折扣之后的金额+附加费，金额计算扣掉当前折扣
		/// </summary>
		public virtual decimal? TotalAmountAfterDiscountAppliedWithAdditionalPrice
		{
			get
			{
				decimal? total = TotalAmountAfterDiscountApplied;
				return total - Rounding;
			}
		}

		/// <summary>
		/// 折扣之后的原始金额+附加费,金额计算优惠参与折扣
		/// * </summary>
		public virtual decimal? TotalOriginalAmountAfterDiscountApplied
		{
			get
			{
				decimal? total = getTotalOriginalMoneyWithTax(null);
				return total + ServiceOriginalFeeWithTax;
			}
		}

		/// <summary>
		/// 折扣之后的金额+附加费，金额计算优惠参与折扣
		/// * </summary>
		public virtual decimal? TotalAmountAfterDiscountApplied
		{
			get
			{
				decimal? total = getTotalMoneyWithTax(null);
				return total + ServiceFeeWithTax;
			}
		}

		/// <summary>
		/// 获取所有的附加服务费
		/// * </summary>
		public virtual decimal? TaxFee
		{
			get
			{
				return getTotalTaxMoney(null) + ServiceTaxFee;
			}
		}

		/// <summary>
		/// 获取未折扣的折扣结果的总金额 * @return * 
		/// </summary>
		public virtual decimal? getTotalMoneyWithTax(DiscountMode? discountMode)
		{
			return BasketItemUtil.totalMoneyWithTax(discountMode, discountBasketItems);
		}

		/// <summary>
		/// 获取未折扣的折扣结果的总金额 * @return * 
		/// </summary>
		public virtual decimal? getTotalMoneyWithoutTax(DiscountMode? discountMode)
		{
			return BasketItemUtil.totalMoneyWithoutTax(discountMode, discountBasketItems);
		}

		/// <summary>
		/// 获取总的折扣结果 * @return * 
		/// </summary>
		public virtual decimal? getTotalMoney(DiscountMode? discountMode)
		{
			return BasketItemUtil.totalMoney(discountMode, discountBasketItems);
		}

		/// <summary>
		/// 获取原始的购物小车的总额 * @return * 
		/// </summary>
		public virtual decimal? getTotalOriginalMoneyWithTax(DiscountMode? discountMode)
		{
			return BasketItemUtil.totalOriginalMoneyWithTax(discountMode, discountBasketItems);
		}

		/// <summary>
		/// 获取原始的购物小车的总额 * @return * 
		/// </summary>
		public virtual decimal? getTotalOriginalMoneyWithoutTax(DiscountMode? discountMode)
		{
			return BasketItemUtil.totalOriginalMoneyWithoutTax(discountMode, discountBasketItems);
		}

		/// <summary>
		/// 获取原始的购物小车的总额 * @return * 
		/// </summary>
		public virtual decimal? getTotalOriginalMoney(DiscountMode? discountMode)
		{
			return BasketItemUtil.totalOriginalMoney(discountMode, discountBasketItems);
		}

		/// <summary>
		/// 获取所有的购物小车的总额 * @return * 
		/// </summary>
		public virtual decimal? getTotalTaxMoney(DiscountMode? discountMode)
		{
			return BasketItemUtil.totalTaxMoney(discountMode, discountBasketItems);
		}

		/// <summary>
		/// 获取含税价格的附加费用
		/// * </summary>
		public virtual decimal? ServiceFeeWithTax
		{
			get
			{
				decimal? fee1 = ServiceFee;
				decimal? fee2 = ServiceTaxFee;
				if (fee1 == null || fee2 == null)
				{
					return null;
				}
				return fee1 + fee2;
			}
		}

		public virtual decimal? ServiceOriginalFeeWithTax
		{
			get
			{
				decimal? fee1 = ServiceOriginalFee;
				decimal? fee2 = ServiceTaxOriginalFee;
				if (fee1 == null || fee2 == null)
				{
					return null;
				}
				return fee1 + fee2;
			}
		}

		/// <summary>
		/// 获取附加费 * </summary>
		public virtual decimal? ServiceFee
		{
			get
			{
				if (discountContext.ServiceFeeRate == null)
				{
					return decimal.Zero;
				}

				decimal? serviceFee;

				if (DiscountSwitch.serviceFeeBaseOnDiscountResult(discountContext.UserId))
				{
					serviceFee = getTotalMoneyWithoutTax(null);
				}
				else
				{
					serviceFee = getTotalOriginalMoneyWithoutTax(null);
				}

				serviceFee = serviceFee * discountContext.ServiceFeeRate / 100;
				return NumberUtil.getMoneyAfterRound(serviceFee);
			}
		}

		/// <summary>
		/// 获取附加费 * </summary>
		public virtual decimal? ServiceOriginalFee
		{
			get
			{
				if (discountContext.ServiceFeeRate == null)
				{
					return decimal.Zero;
				}

				decimal? serviceFee;

				serviceFee = getTotalOriginalMoney(null);

				serviceFee = serviceFee * discountContext.ServiceFeeRate / 100;
				return NumberUtil.getMoneyAfterRound(serviceFee);
			}
		}

		/// <summary>
		/// Zero unless the per-user levy switch is on and TaxFeeRate is set. It taxes the
		/// already-rounded ServiceFee, so a fee of 20 at rate 6 gives 1.2, which is then rounded
		/// again.
		/// </summary>
		public virtual decimal? ServiceTaxFee
		{
			get
			{
				if (!DiscountSwitch.serviceFeeLevyTax(discountContext.UserId))
				{
					return decimal.Zero;
				}

				if (discountContext.TaxFeeRate == null)
				{
					return decimal.Zero;
				}

				decimal? serviceFee = ServiceFee;
				serviceFee = serviceFee * discountContext.TaxFeeRate / 100;
				return NumberUtil.getMoneyAfterRound(serviceFee);
			}
		}

		/// <summary>
		/// Same gating as ServiceTaxFee, applied to ServiceOriginalFee.
		/// </summary>
		public virtual decimal? ServiceTaxOriginalFee
		{
			get
			{
				if (!DiscountSwitch.serviceFeeLevyTax(discountContext.UserId))
				{
					return decimal.Zero;
				}

				if (discountContext.TaxFeeRate == null)
				{
					return decimal.Zero;
				}

				decimal? serviceFee = ServiceOriginalFee;
				serviceFee = serviceFee * discountContext.TaxFeeRate / 100;
				return NumberUtil.getMoneyAfterRound(serviceFee);
			}
		}

		/// <summary>
		/// 获取所有折扣结果 * 优惠支付提供 * </summary>
		public decimal? getTotalAdditionalFee(string name)
		{
			return getTotalAdditionalFee(name, 0);
		}

		/// <summary>
		/// 获取所有折扣结果 * 优惠支付提供 * </summary>
		public decimal? getTotalAdditionalFee(string name, int type)
		{
			int sign = -1;
			decimal? total = decimal.Zero;

			foreach (BasketItem basketItem in discountBasketItems)
			{
				foreach (DiscountComposite composite in basketItem.DiscountComposites)
				{
					DiscountModel model = composite.DiscountCompositeGroup.DiscountModel;

					if (model.DiscountModelType != DiscountModelType.PAYMENT_DISCOUNT)
					{
						continue;
					}

					if (name != null && name != model.getModelKey())
					{ // 支付
						continue;
					}

					decimal? money = composite.DiscountMoney;

					// 查询减免
					if (type == 1 && money >= 0 || type == 2 && money <= 0)
					{
						continue;
					}

					total = total + money;
				}
			}
			return total * sign;
		}

		/// <summary>
		/// 获取根据名字区分的折扣 * @return * 
		/// </summary>
		public virtual List<DiscountCompositeGroup> getDiscountCompositeGroups()
		{
			if (isOpenCache && compositeGroups != null)
			{
				return compositeGroups;
			}
			compositeGroups = BasketItemUtil.getDiscountCompositeGroups(discountBasketItems);
			return compositeGroups;
		}

		/// <summary>
		/// 按规则配置统计使用次数 * </summary>
		public virtual List<DiscountConfiguration> getPromotionRuleConfigurationCount()
		{
			if (isOpenCache && credentials != null)
			{
				return credentials;
			}

			credentials = new List<DiscountConfiguration>();

			List<DiscountCompositeGroup> compositeGroups = getDiscountCompositeGroups();
			foreach (DiscountCompositeGroup detail in compositeGroups)
			{
				DiscountConfiguration discountConfiguration = null;

				DiscountModel model = detail.DiscountModel;
				PromotionRuleConfiguration promotion = model.PromotionRuleConfiguration;

				foreach (DiscountConfiguration configValue in credentials)
				{
					if (configValue.Configuration.isMatch(promotion) && configValue.DiscountModelType == model.DiscountModelType)
					{
						discountConfiguration = configValue;
					}
				}

				if (discountConfiguration == null)
				{
					discountConfiguration = new DiscountConfiguration(discountContext, this, model.DiscountModelType, promotion);
					credentials.Add(discountConfiguration);
				}
				discountConfiguration.UsedCount += detail.UseCount;
				discountConfiguration.DiscountCompositeGroups.Add(detail);
			}

			return credentials;
		}

		/// <summary>
		/// Cache for getExpectedMatchedRuleItemCount, cleared when IsOpenCache is switched on.
		/// </summary>
		private List<ExpectedMatchedRuleItem> expectedItems;

		/// <summary>
		/// 获取期望匹配商品的使用次数
		/// </summary>
		public virtual List<ExpectedMatchedRuleItem> getExpectedMatchedRuleItemCount()
		{
			if (isOpenCache && expectedItems != null)
			{
				return expectedItems;
			}
			expectedItems = new List<ExpectedMatchedRuleItem>();

			IList<DiscountCompositeGroup> compositeGroups = getDiscountCompositeGroups();
			foreach (DiscountCompositeGroup detail in compositeGroups)
			{
				foreach (ExpectedMatchedRuleItem expectedVal in detail.ExpectedRuleItems)
				{
					ExpectedMatchedRuleItem val = null;
					foreach (ExpectedMatchedRuleItem compareVal in expectedItems)
					{
						if (expectedVal.ExpectedRuleItem == compareVal.ExpectedRuleItem) // 同一个查询
						{
							val = compareVal;
							break;
						}
					}

					if (val != null)
					{
						val.ExpectedCount = val.ExpectedCount + expectedVal.ExpectedCount;
						continue;
					}

					val = new ExpectedMatchedRuleItem(expectedVal.ExpectedRuleItem, expectedVal.ExpectedCount);
					expectedItems.Add(val);
				}
			}
			return expectedItems;
		}

		/// <summary>
		/// Linear search over the merged list; returns null when no entry refers to the given item.
		/// With the cache off, every call rebuilds the whole list first.
		/// </summary>
		public virtual ExpectedMatchedRuleItem getExpectedMatchedRuleItem(ExpectedMatchingRuleItem expectingRuleItem)
		{
			IList<ExpectedMatchedRuleItem> expectedMatchedRuleItems = getExpectedMatchedRuleItemCount();
			foreach (ExpectedMatchedRuleItem expectedMatchedRuleItem in expectedMatchedRuleItems)
			{
				if (expectedMatchedRuleItem.ExpectedRuleItem == expectingRuleItem)
				{
					return expectedMatchedRuleItem;
				}
			}
			return null;
		}

		/// <summary>
		/// Sums each item's fina offset money; Rounding subtracts this before rounding.
		/// </summary>
		public virtual decimal? getTotalFinaOffsetMoney()
		{
			decimal? total = decimal.Zero;
			foreach (BasketItem basketItem in discountBasketItems)
			{
				total = total + basketItem.getTotalFinaOffsetMoney();
			}
			return total;
		}


		private Dictionary<string, string> unusedCouponReasons;

		/// <summary>
		/// 获取未使用的优惠券的原因
		/// </summary>
		public virtual Dictionary<string, string> UnusedCouponReasons
		{
			get
			{
				if (isOpenCache && unusedCouponReasons != null)
				{
					return unusedCouponReasons;
				}

				Dictionary<long, IList<string>> usedCouponCodes = new Dictionary<long, IList<string>>();
				IList<DiscountConfiguration> discountConfigurations = getPromotionRuleConfigurationCount();
				foreach (DiscountConfiguration discountConfiguration in discountConfigurations)
				{
					foreach (var pair in discountConfiguration.getUsedCouponDiscountMoneys())
					{
						long promotionRuleUid = pair.Key.PromotionCoupon.PromotionRule.Uid;
						IList<string> codes;
						if (!usedCouponCodes.TryGetValue(promotionRuleUid, out codes))
						{
							codes = new List<string>();
							usedCouponCodes[promotionRuleUid] = codes;
						}
						codes.Add(pair.Key.Code);
					}
				}

				unusedCouponReasons = new Dictionary<string, string>();
				foreach (Coupon coupon in discountContext.DiscountCredential.Coupons)
				{
					PromotionRule promotionRule = coupon.PromotionCoupon.PromotionRule;
					if (promotionRule.Uid == 0)
					{
						unusedCouponReasons[coupon.Code] = "活动不存在";
						continue;
					}

					IList<string> codes;
					PromotionReason reason = discountContext.HandlerContext != null ? discountContext.HandlerContext.getPromotionReason(promotionRule) : null;
					if (reason != null)
					{
						unusedCouponReasons[promotionRule.Name + "(" + coupon.Code + ")"] = reason.Reason;
					}
					else if (usedCouponCodes.TryGetValue(promotionRule.Uid, out codes))
					{
						if (!codes.Contains(coupon.Code))
						{
							unusedCouponReasons[promotionRule.Name + "(" + coupon.Code + ")"] = PromotionReasonTypeUtil.getTypeReason(PromotionReasonType.CountLimit);
						}
					}

				}

				return unusedCouponReasons;
			}
		}

		/// <summary>
		/// 已经运用上的优惠券 * </summary>
		public virtual IList<string> UsedCouponCodes
		{
			get
			{
				List<string> couponCodes = new List<string>();
				IList<DiscountConfiguration> discountConfigurations = getPromotionRuleConfigurationCount();
				foreach (DiscountConfiguration discountConfiguration in discountConfigurations)
				{
					couponCodes.AddRange(discountConfiguration.getUsedCouponDiscountMoneys().Select(p => p.Key.Code).ToList());
				}
				return couponCodes;
			}
		}

		// 已经计算过的优惠券
		// 如何确定已经使用过一次呢
		/// <summary>
		/// * 获取优惠券使用金额 * 
		/// </summary>
		public virtual decimal getUsedCouponDiscountMoney()
		{
			decimal total;
			total = 0;
			IList<DiscountConfiguration> discountConfigurations = getPromotionRuleConfigurationCount();
			foreach (DiscountConfiguration discountConfiguration in discountConfigurations)
			{
				total += discountConfiguration.getUsedCouponDiscountMoneys().Values.Sum();
			}
			return total;
		}

		/// <summary>
		/// 已经运用上的优惠券 * </summary>
		public virtual IList<string> UsedCashCouponCodes
		{
			get
			{
				List<string> couponCodes = new List<string>();
				IList<DiscountConfiguration> discountConfigurations = getPromotionRuleConfigurationCount();
				foreach (DiscountConfiguration discountConfiguration in discountConfigurations)
				{
					couponCodes.AddRange(discountConfiguration.getUsedCashCouponDiscountMoneys().Select(p => p.Key.Code).ToList());
				}
				return couponCodes;
			}
		}

		// 已经计算过的优惠券
		// 如何确定已经使用过一次呢
		/// <summary>
		/// * 获取优惠券使用金额 * 
		/// </summary>
		public virtual decimal getUsedCashCouponDiscountMoney()
		{
			decimal total;
			total = 0;
			IList<DiscountConfiguration> discountConfigurations = getPromotionRuleConfigurationCount();
			foreach (DiscountConfiguration discountConfiguration in discountConfigurations)
			{
				total += discountConfiguration.getUsedCashCouponDiscountMoneys().Values.Sum();
			}
			return total;
		}
		/// <summary>
		/// 获取实际舍入后的总金额
		/// </summary>
		public virtual decimal? getUsedCashCouponAmountWithRounding(long cashCouponRuleUid, string cashCouponCode)

		{
			IList<DiscountConfiguration> discountConfigurations = getPromotionRuleConfigurationCount();
			foreach (DiscountConfiguration discountConfiguration in discountConfigurations)
			{
				var discountsMoney = discountConfiguration.getUsedCashCouponDiscountMoneys();
				foreach (KeyValuePair<CashCoupon, decimal> discountPair in discountsMoney)
				{
					CashCoupon key = discountPair.Key;
					if (key.CashCouponRule.Uid == cashCouponRuleUid && key.Code == cashCouponCode)
					{
						return discountsMoney[key];
					}
				}
			}
			return decimal.Zero;
		}

		/// <summary>
		/// 获取实际没有支付的金额
		/// </summary>
		public virtual decimal? getShoppingCardUnpayUseMoney(ShoppingCard shoppingCard)
		{
			decimal? total = decimal.Zero;
			IList<DiscountConfiguration> discountConfigurations = getPromotionRuleConfigurationCount();
			foreach (DiscountConfiguration discountConfiguration in discountConfigurations)
			{
				Dictionary<ShoppingCard, decimal> discountsMoney = discountConfiguration.getUsedShoppingCardUnpayMoneys();
				decimal unpaidMoney;
				if (!discountsMoney.TryGetValue(shoppingCard, out unpaidMoney))
				{
					unpaidMoney = 0;
				}
				total = total + unpaidMoney;
			}
			return total;
		}

		/// <summary>
		/// 是否使用礼品卡 * </summary>
		public virtual IList<long?> UsedShoppingCardUnpays
		{
			get
			{
				List<long?> shoppingCardUids = new List<long?>();
				IList<DiscountConfiguration> discountConfigurations = getPromotionRuleConfigurationCount();
				foreach (DiscountConfiguration discountConfiguration in discountConfigurations)
				{
					shoppingCardUids.AddRange(discountConfiguration.getUsedShoppingCardUnpayMoneys().Select(p => (long?)p.Key.Uid).ToList());
				}
				IList<long?> results = shoppingCardUids;
				return results;
			}
		}

		/// <summary>
		/// 获取实际的礼品卡使用金额 * </summary>
		public virtual List<ShoppingCard> getShoppingCardUseMoney()
		{
			if (!isPayFeeCal)
			{
				payFeeCalculation.calculate();
				isPayFeeCal = true;
			}
			return discountContext.DiscountCredential.ShoppingCards as List<ShoppingCard>;
		}

		private IList<CustomerPrivilegeCard> privilegeCards;


		/// <summary>
		/// * 获取会员卡使用结果 * 
		/// </summary>
		public virtual IList<CustomerPrivilegeCard> getCustomerPrivilegeCardUsedResult()
		{
			if (isOpenCache && privilegeCards != null)
			{
				return privilegeCards;
			}

			privilegeCards = discountContext.DiscountCredential.CustomerPrivilegeCards;
			// An empty card list is returned, and cached if the cache is on, without looking at
			// any configuration.
			if (privilegeCards.Count <= 0)
			{
				return privilegeCards;
			}

			Dictionary<long, DiscountConfiguration> discountConfigurationMap = new Dictionary<long, DiscountConfiguration>();
			IList<DiscountConfiguration> discountConfigurations = getPromotionRuleConfigurationCount();
			foreach (DiscountConfiguration discountConfiguration in discountConfigurations)
			{
				long id = discountConfiguration.Configuration.CustomerPrivilegeCardItem.id;
				if (!(id > 0))
				{
					continue;
				}
				discountConfigurationMap[id] = discountConfiguration;
			}

			foreach (CustomerPrivilegeCard privilegeCard in privilegeCards)
			{
				bool required = false;
				decimal discountMoney = 0;
				foreach (CustomerPrivilegeCardItem privilegeCardItem in privilegeCard.items)
				{
					//券
					int useTimes = 0;
					decimal detailDiscountMoney = 0;
					if (privilegeCardItem.type == (int)CustomerPrivilegeCardItemType.PROMOTION)
					{
						DiscountConfiguration configuration;
						if (discountConfigurationMap.TryGetValue(privilegeCardItem.id, out configuration))
						{
							useTimes = configuration.UsedCount;
							detailDiscountMoney = configuration.getUsedDiscountMoney(null);
							required = true;
							discountMoney += detailDiscountMoney;
						}
					} // 金额统计
					privilegeCardItem.useTimes = useTimes;
					privilegeCardItem.discountMoney = detailDiscountMoney;
				}

				// 是否使用优惠了
				privilegeCard.isUsed = required;
				privilegeCard.discountMoney = discountMoney;
			}

			return privilegeCards;
		}

		/// <summary>
		/// 获取实际的预付卡使用金额 * </summary>
		public virtual List<PrepaidCard> getPrepaidCardUseMoney()
		{
			if (!isPayFeeCal)
			{
				payFeeCalculation.calculate();
				isPayFeeCal = true;
			}
			return discountContext.DiscountCredential.PrepaidCards as List<PrepaidCard>;
		}

		/// <summary>
		/// 获取促销优惠使用的金额结果 * @return * 
		/// </summary>
		public virtual decimal getUsedPromotionDiscountMoney()
		{
			decimal money;
			money = 0;
			IList<DiscountConfiguration> discountConfigurations = getPromotionRuleConfigurationCount();
			foreach (DiscountConfiguration discountConfiguration in discountConfigurations)
			{
				money += discountConfiguration.getUsedPromotionDiscountMoney();
			}
			return money;
		}

		/// <summary>
		/// 获取促销优惠使用的金额结果
		/// </summary>
		public virtual decimal getUsedPromotionDiscountMoney(PromotionRuleConfiguration configuration)
		{
			decimal money;
			money = 0;
			IList<DiscountConfiguration> discountConfigurations = getPromotionRuleConfigurationCount();
			foreach (DiscountConfiguration discountConfiguration in discountConfigurations)
			{
				if (configuration == null || configuration.isMatch(discountConfiguration.Configuration))
				{
					money += discountConfiguration.getUsedPromotionDiscountMoney();
				}
			}
			return money;
		}

		/// <summary>
		/// 获取促销优惠使用的金额结果
		/// </summary>
		public virtual decimal getUsedPromotionDiscountMoney(DiscountModelType discountModelType, long promotionRuleUid)
		{
			decimal money;
			money = 0;
			IList<DiscountConfiguration> discountConfigurations = getPromotionRuleConfigurationCount();
			foreach (DiscountConfiguration discountConfiguration in discountConfigurations)
			{
				if (discountConfiguration.DiscountModelType != discountModelType)
				{
					continue;
				}
				if (discountConfiguration.Configuration.PromotionRule.Uid != promotionRuleUid)
				{
					continue;
				}
				money += discountConfiguration.getUsedPromotionDiscountMoney();
			}
			return money;
		}


		/// <summary>
		/// 获取促销优惠使用的金额结果 * @return * 
		/// </summary>
		public virtual decimal? getUsedDiscountMoney(DiscountModelType? discountModelType)
		{
			decimal? money = decimal.Zero;
			IList<DiscountConfiguration> discountConfigurations = getPromotionRuleConfigurationCount();
			foreach (DiscountConfiguration discountConfiguration in discountConfigurations)
			{
				money = money + discountConfiguration.getUsedDiscountMoney(discountModelType);
			}
			return money;
		}

		/// <summary>
		/// 获取折扣使用次数 * @param promotion * @return * 
		/// </summary>
		public int getPromotionCount(PromotionRuleConfiguration promotion)
		{
			int count = 0;
			List<DiscountCompositeGroup> compositeGroups = getDiscountCompositeGroups();
			foreach (DiscountCompositeGroup compositeGroup in compositeGroups)
			{
				PromotionRuleConfiguration promotionRuleConfiguration = compositeGroup.DiscountModel.PromotionRuleConfiguration;
				if (promotionRuleConfiguration.isMatch(promotion))
				{
					count += compositeGroup.UseCount;
				}
			}
			return count;
		}

		/// <summary>
		/// 获取会员折扣票券的次数 * @param passProduct * @return * 
		/// </summary>
		public virtual int getPassProductCount(PassProduct passProduct)
		{
			int count = 0;
			List<DiscountCompositeGroup> compositeGroups = getDiscountCompositeGroups();
			foreach (DiscountCompositeGroup compositeGroup in compositeGroups)
			{
				CustomerPassProduct customerPassProduct = compositeGroup.DiscountModel.PromotionRuleConfiguration.CustomerPassProduct;
				if (passProduct.CustomerPassProductUid == customerPassProduct.Uid)
				{
					count += compositeGroup.UseCount;
				}
			}
			return count;
		}

		/// <summary>
		/// 获取会员票券的流水记录 * @return * 
		/// </summary>
		public virtual IList<BasketItem> PassProductDiscounts
		{
			get
			{
				List<BasketItem> results = new List<BasketItem>();
				foreach (BasketItem basketItem in discountBasketItems)
				{
					if (basketItem.hasDiscountType(DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT))
					{
						results.Add(basketItem);
					}
				}
				return results;
			}
		}

		/// <summary>
		/// Sum of the after-discount selling money with tax of the pass-product items; Rounding
		/// subtracts it.
		/// </summary>
		public virtual decimal? PassProductDiscountTotalAmountWithTax
		{
			get
			{
				decimal? amount = decimal.Zero;
				foreach (BasketItem basketItem in discountBasketItems)
				{
					if (basketItem.hasDiscountType(DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT))
					{
						amount = amount + basketItem.getSellMoneyAfterDiscountWithTax();
					}
				}
				return amount;
			}
		}

		/// <summary>
		/// For the pass-product items, the selling money with tax minus the after-discount money
		/// with tax, summed.
		/// </summary>
		public virtual decimal? PassProductBasketItemDifferenceWithTax
		{
			get
			{
				decimal? amount = decimal.Zero;
				foreach (BasketItem basketItem in discountBasketItems)
				{
					if (basketItem.hasDiscountType(DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT))
					{
						amount = amount + (basketItem.getSellMoneyWithTax() - basketItem.getSellMoneyAfterDiscountWithTax());
					}
				}
				return amount;
			}
		}

		/// <summary>
		/// Stops at the first item that has any discount model; an empty list gives false.
		/// </summary>
		public virtual bool BasketItemDiscountApplied
		{
			get
			{
				foreach (BasketItem basketItem in discountBasketItems)
				{
					if (basketItem.hasAnyDiscountModel())
					{
						return true;
					}
				}
				return false;
			}
		}

		private decimal? customerRewardPoint;


		/// <summary>
		/// 计算积分
		/// </summary>
		public virtual decimal? CustomerRewardPoint
		{
			get
			{
				if (customerRewardPoint == null)
				{
					customerRewardPoint = customerPointCalculator.calculatePoint();
				}
				return customerRewardPoint;
			}
		}

		/// <summary>
		/// 金额取舍之后的折复 * </summary>
		public virtual decimal? Rounding
		{
			// Subtracts pass-product money and fina offset money from the discounted total before
			// rounding. For example, 120 − 20 − 0 leaves 100 to pass to getRounding.
			get
			{
				decimal? subtotal = TotalAmountAfterDiscountApplied - PassProductDiscountTotalAmountWithTax - getTotalFinaOffsetMoney();
				return BasketItemUtil.getRounding(discountContext, subtotal);
			}
		}

		/// <summary>
		/// 返回使用的积分 * </summary>
		public virtual decimal? AppliedCustomerPoint
		{
			// Composites with no points count as 0 through GetValueOrDefault, so the total is
			// never null.
			get
			{
				decimal? total = new decimal?(decimal.Zero);
				foreach (BasketItem basketItem in discountBasketItems)
				{
					foreach (DiscountComposite discountComposite in basketItem.DiscountComposites)
					{
						total = total + discountComposite.CustomerPoint.GetValueOrDefault();
					}
				}
				return total;
			}
		}

		/// <summary>
		/// 返回使用了积分抵消的金额 * </summary>
		public virtual decimal? AppliedMoneyFromCustomerPoint
		{
			// Composites with no money from points count as 0 through GetValueOrDefault, so the
			// total is never null.
			get
			{
				decimal? total = new decimal?(decimal.Zero);
				foreach (BasketItem basketItem in discountBasketItems)
				{
					foreach (DiscountComposite discountComposite in basketItem.DiscountComposites)
					{
						total = total + discountComposite.MoneyFromCustomerPoint.GetValueOrDefault();
					}
				}
				return total;
			}
		}
	}

}
