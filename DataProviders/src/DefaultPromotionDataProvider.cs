/*
 * Answers the checkout promotion engine's data requests by overriding AbstractDataProvider
 * members. Most of them build a key with PromotionCache.FormatKey from the method label and every
 * argument, then hand a static provider query to GetOrAddCached. A call that differs in any
 * argument gets a different key and runs its own query. A few overrides return empty strings or
 * empty lists without reading data, and getPassProducts queries on every call. logData and
 * serializeToJson form a debug path that writes JSON only while DebugMode is set.
 */
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.domain;
using Newtonsoft.Json;
using PeltaLin.Infrastructure.Data;
using PeltaLin.Infrastructure.Data.Log;
using System;
using System.Collections.Generic;

namespace DataProviders
{
	/// <summary>
	/// Each rule lookup goes through GetOrAddCached keyed by method name and arguments, so identical
	/// calls reuse the first result.
	/// </summary>
	public class DefaultPromotionDataProvider : AbstractDataProvider
	{
		/// <summary>
		/// When false, logData returns at once and nothing is serialized or logged.
		/// </summary>
		public bool DebugMode { get; set; }

		/// <summary>
		/// 有缓存的就提取缓存，没有就查找并缓存。
		/// </summary>
		/// <typeparam name="TResult">结果类型</typeparam>
		/// <param name="key">缓存键</param>
		/// <param name="callback">回调方法</param>
		/// <returns></returns>
		private TResult GetOrAddCached<TResult>(string key, Func<TResult> callback) where TResult : class
		{
			// A PromotionCache is constructed on every call and this class keeps no cache field,
			// so any sharing of entries between calls comes from PromotionCache itself.
			PromotionCache cache = new PromotionCache();
			TResult result;
			// On a miss the callback runs and its result is stored under the key before returning,
			// so a later call with an identical key reads the stored object instead of querying.
			if (!cache.TryGetData(key, out result))
			{
				result = callback();
				cache.Add(key, result);
			}

			return result;
		}

		/// <summary>
		/// Returns an empty string for every user and config number; no config lookup happens here.
		/// </summary>
		public override string getUserConfigValue(int? userId, int configNumber)
		{
			return string.Empty;
		}

		public override IList<PromotionGift> getPromotionGifts(int? userId, DateTime? date, long? promotionCouponUid)
		{
			// The key holds the label and userId, date and promotionCouponUid; a call that changes
			// only the date gets its own key and a second query.
			return GetOrAddCached(PromotionCache.FormatKey("getPromotionGifts", "userId", userId, "date", date, "promotionCouponUid", promotionCouponUid), () =>
			{
				return PromotionGiftProvider.QueryPromotionProductGift(userId, date, promotionCouponUid);
			});
		}

		public override IList<PromotionProductDiscountGroup> getPromotionProductDiscounts(int? userId, DateTime? date, long? promotionCouponUid)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getPromotionProductDiscounts", "userId", userId, "date", date, "promotionCouponUid", promotionCouponUid), () =>
			{
				return PromotionProudctDiscountProvider.QueryPromotionProudctDiscount(userId, date, promotionCouponUid);
			});
		}

		public override IList<PromotionProductRedemption> getPromotionProductRedemptions(int? userId, DateTime? date, long? promotionCouponUid)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getPromotionProductRedemptions", "userId", userId, "date", date, "promotionCouponUid", promotionCouponUid), () =>
			{
				return PromotionProductRedemptionProvider.QueryPromotionProductRedemption(userId, date, promotionCouponUid);
			});
		}

		public override IList<PromotionSecondProductHalfPriceGroup> getPromotionSecondProductHalfPriceGroups(int? userId, DateTime? date, long? promotionCouponUid)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getPromotionSecondProductHalfPriceGroups", "userId", userId, "date", date, "promotionCouponUid", promotionCouponUid), () =>
			{
				return PromotionSecondProductHalfPriceGroupProvider.QueryPromotionSecondProductHalfPriceGroup(userId, date, promotionCouponUid);
			});
		}

		public override IList<PromotionComboGroup> getPromotionComboGroups(int? userId, DateTime? date, long? promotionCouponUid)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getPromotionComboGroups", "userId", userId, "date", date, "promotionCouponUid", promotionCouponUid), () =>
			{
				return PromotionComboProvider.QueryPromotionComboGroup(userId, date, promotionCouponUid);
			});
		}

		public override IList<PromotionCashBack> getPromotionCashBacks(int? userId, DateTime? date, long? promotionCouponUid)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getPromotionCashBacks", "userId", userId, "date", date, "promotionCouponUid", promotionCouponUid), () =>
			{
				return PromotionCashBackProvider.QueryPromotionCashBacks(userId, date, promotionCouponUid);
			});
		}

		public override IList<PromotionProductRedemptionGroup> getPromotionProductRedemptionGroups(int? userId, DateTime? date, long? promotionCouponUid)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getPromotionProductRedemptionGroups", "userId", userId, "date", date, "promotionCouponUid", promotionCouponUid), () =>
			{
				return PromotionProductRedemptionNewProvider.QueryPromotionProductRedemptionGroups(userId, date, promotionCouponUid);
			});
		}

		public override IList<PromotionGradientDiscount> getPromotionGradientDiscounts(int? userId, DateTime? date, long? promotionCouponUid)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getPromotionGradientDiscounts", "userId", userId, "date", date, "promotionCouponUid", promotionCouponUid), () =>
			{
				return PromotionGradientDiscountProvider.queryPromotionGradientDiscounts(userId, date, promotionCouponUid);
			});
		}

		public override IList<PromotionCoupon> getPromotionCoupons(int? userId, DateTime? date, long? promotionCouponUid)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getPromotionCoupons", "userId", userId, "date", date, "promotionCouponUid", promotionCouponUid), () =>
			{
				return PromotionCouponProvider.QueryPromotionCoupon(userId, date, promotionCouponUid);
			});
		}

		/// <summary>
		/// Labels the third argument "uid" in the key, matching this method's parameter name.
		/// </summary>
		public override IList<CashCouponRule> getCashCouponRules(int? userId, DateTime? date, long? uid)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getCashCouponRules", "userId", userId, "date", date, "uid", uid), () =>
			{
				return CashCouponRuleProvider.getCashCouponRules(userId, date, uid);
			});
		}

		public override IList<ShoppingCardRule> getShoppingCardRules(int? userId, DateTime? date, long? uid)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getShoppingCardRules", "userId", userId, "date", date, "uid", uid), () =>
			{
				return ShoppingCardRuleProvider.getShoppingCardRules(userId, date, uid);
			});
		}

		/// <summary>
		/// Cached under the label "getPromotionRule"; any other lookup using that label with the
		/// same arguments would read this List&lt;PromotionRule&gt; entry.
		/// </summary>
		public override List<PromotionRule> getPromotionRules(int? userId, DateTime? date, long? uid)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getPromotionRule", "userId", userId, "date", date, "uid", uid), () =>
			{
				return PromotionProvider.getPromotionRules(userId, date, uid);
			});
		}

		/// <summary>
		/// customerUid alone drives the query and userId is not passed on; because nothing is
		/// cached, a pass used up earlier drops out on the next call, as the SQL requires
		/// availableTimes &gt; 0.
		/// </summary>
		public override IList<PassProduct> getPassProducts(long customerUid, int? userId)
		{
			//没有缓存需求。
			return PassProductProvider.QueryPassProducts(customerUid);
		}

		public override CustomerPointRule getCustomerPointRule(int? userId)
		{
			// userId only separates cache entries; QueryCustomerPointRule takes no arguments.
			return GetOrAddCached(PromotionCache.FormatKey("getCustomerPointRule", "userId", userId), () =>
			{
				return CustomerPointRuleProvider.QueryCustomerPointRule();
			});
		}

		public override IList<CustomerPointExchangeAmount> getCustomerPointExchangeAmount(int? userId)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getCustomerPointExchangeAmount", "userId", userId), () =>
			{
				return CustomerPointRuleProvider.QueryCustomerPointExchangeAmount();
			});
		}

		public override IList<CustomerPointExchangeProduct> getCustomerPointExchangeProducts(long customerPointRuleUid, int? userId)
		{
			// Both the rule uid and userId go into the key, but only the rule uid reaches the
			// query.
			return GetOrAddCached(PromotionCache.FormatKey("getCustomerPointExchangeProducts", "customerPointRuleUid", customerPointRuleUid,"userId",userId), () =>
			{
				return CustomerPointRuleProvider.QueryCustomerPointExchangeProducts(customerPointRuleUid);
			});
		}

		public override IList<long?> getPromotionProductUids(int? userId, long promotionCouponUid)
		{
			// promotionCouponUid is non-nullable here, so every key carries a concrete coupon uid.
			return GetOrAddCached(PromotionCache.FormatKey("getPromotionProductUids", "userId", userId, "promotionCouponUid", promotionCouponUid), () =>
			{
				return PromotionProductProvider.QueryPromotionProductUids(promotionCouponUid);
			});
		}

		public override IList<CategoryPointRule> getCategoryPointRules(int? userId)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getCategoryPointRules", "userId", userId), () =>
			{
				// Unlike the other point-rule lookups, userId is also passed to the query.
				return CustomerPointRuleProvider.QueryCategoryPointRules(userId);
			});
		}

		public override PromotionProductSelectionRule getPromotionProductSelectionRule(long? promotionProductSelectionRuleUid, int? userId)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getPromotionProductSelectionRule", "promotionProductSelectionRuleUid", promotionProductSelectionRuleUid, "userId", userId), () =>
			{
				return PromotionProductSelectionRuleProvider.getPromotionProductSelectionRule(promotionProductSelectionRuleUid);
			});
		}

		/// <summary>
		/// Returns an empty string for every bag, so all property bags yield the same match key.
		/// </summary>
		public override string propertyBagMatchKey(IDictionary<string, object> bag)
		{
			return string.Empty;
		}

		public override string serializeToJson(object data)
		{
			// IIgnoreObject instances and null both give an empty string, which logData treats as
			// nothing to log.
			if (data is IIgnoreObject) return string.Empty;
			if (data == null) return string.Empty;
			return JsonHelper.ToJson(data);
		}

		public override void logData(object data)
		{
			if (!DebugMode) return;
			string json = serializeToJson(data);
			if (json != null && json.Length > 0)
			{
				// Non-empty JSON is prefixed with a fixed tag and written at error level through
				// the shared logger.
				LoggerFactory.GetLogger().ErrorAsync("peltalin-promotion log message: " + json);
			
			}
		}

		public override CustomerManagement getCustomerManagement(int? userId)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getCustomerManagement", "userId", userId), () =>
			{
				// userId only separates cache entries; the query takes no arguments.
				return CustomerManagementProvider.getCustomerManagement();
			});
		}

		public override CustomerCategoryPointRule getCustomerCategoryPointRule(int? userId, long customerCategoryUid)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getCustomerCategoryPointRule", "userId", userId, "customerCategoryUid", customerCategoryUid), () =>
			{
				return CustomerCategoryPointRuleProvider.getCustomerCategoryPointRule(customerCategoryUid);
			});
		}

		public override IList<CustomerCategoryFestivalPointRule> getCustomerCategoryFestivalPointRules(int? userId)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getCustomerCategoryFestivalPointRules", "userId", userId), () =>
			{
				// Keyed by userId although the festival rule query takes no arguments.
				return CustomerCategoryFestivalPointRuleProvider.getCustomerCategoryFestivalPointRules();
			});
		}

		public override IList<PromotionRuleCustomerCategory> getPromotionRuleCustomerCategories(int? userId)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getPromotionRuleCustomerCategories", "userId", userId), () =>
			{
				// Keyed by userId although the customer category query takes no arguments.
				return PromotionRuleCustomerCategoryProvider.queryPromotionRuleCustomerCategories();
			});
		}

		public override IList<SceneMarketingRule> getSceneMarketingRules(DateTime date, int? userId)
		{
			// date is non-nullable, so each distinct date value forms its own key; only date
			// reaches the query.
			return GetOrAddCached(PromotionCache.FormatKey("getSceneMarketingRules", "userId", userId, "date", date), () =>
			{
				return SceneMarketingProductSelectionRuleProvider.getSceneMarketingRules(date);
			});
		}

		public override IList<CustomerPointExchangeProductAndMoney> getCustomerPointExchangeProductAndMoney(int? userId)
		{
			// Returns a new empty list on every call, with no cache and no query.
			return new List<CustomerPointExchangeProductAndMoney>();
		}

		public override IList<CustomerPointExchangeRule> getCustomerPointExchangeRules(int userId, int giftType)
		{
			// Returns an empty list whatever userId and giftType are.
			return new List<CustomerPointExchangeRule>();
		}

		public override IList<SettlementRuleSelect> getSettlementRuleSelects(int? userId)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getSettlementRuleSelects", "userId", userId), () =>
			{
				// Keyed by userId although QuerySettlementRuleSelects takes no arguments.
				return SettlementRuleSelectProvider.QuerySettlementRuleSelects();
			});
		}

		public override IList<SettlementRule> getSettlementRules(int? userId)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getSettlementRules", "userId", userId), () =>
			{
				// userId goes into the key and is also passed to the query.
				return SettlementRuleProvider.QuerySettlementRules(userId);
			});
		}

		public override List<PromotionStackableRule> getPromotionStackableRules(int? userId)
		{
			return GetOrAddCached(PromotionCache.FormatKey("getPromotionStackableRules", "userId", userId), () =>
			{
				// userId goes into the key and reaches the query; the result is a List, not an
				// IList.
				return PromotionStackableRuleProvider.QueryPromotionStackableRules(userId);
			});
		}
	}
}
