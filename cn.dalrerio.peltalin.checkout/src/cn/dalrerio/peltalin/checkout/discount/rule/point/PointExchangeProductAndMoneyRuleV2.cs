/*
 * Applies a customer-points exchange discount: basket lines holding a rule's gift product are
 * redeemed for points, optionally plus a fixed cash amount per exchange. calculate checks the
 * context flags and point balance, narrows the basket to eligible items, loads the available rules
 * for those products and sorts them by lowest remaining price. handleRules then walks the rules,
 * limited to user-selected ones when any exist. Each rule is expanded into items, and
 * handleRuleItem splits matching lines and records a discount composite via doExchange, with
 * remaining points and exchange counts carried in an ExchangeInfo. With doCal false the same path
 * only reports whether anything applies, returning before any change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount.rule.point
{

	public class PointExchangeProductAndMoneyRuleV2 : SingleDiscountRule
	{

		public PointExchangeProductAndMoneyRuleV2() : base()
		{
			// Registers the instance with the shared registrator at construction, so each new
			// instance is added to the registrator's rules.
			DiscountRegistrator.Instance.addRule(this);
		}

    public DiscountModelType getDiscountModelType()
    {
        return DiscountModelType.CUSTOMER_POINT_EXCHANGE_PRODUCT_AND_MONEY;
    }

			public DiscountCompositeGroup initDiscountCompositeGroup(DiscountContext context)
			{
				// A new model and group are built on each call; calculate uses one as the filter
				// key, and handleRule builds one per rule so each rule's composites and use count
				// stay in their own group.
				DiscountModel discountModel = new DiscountModel(getDiscountModelType());
				DiscountCompositeGroup group = new DiscountCompositeGroup(discountModel);
				return group;
			}


        public bool calculate(DiscountContext context, DiscountResult result, bool doCal = true)
        {
            // Both flags must be on and the balance positive; any failed guard returns false
            // without touching the result.
            if (!context.ApplyCustomerPoint)
            {
                return false;
            }
            if (!context.ApplyPointExchangeProductAndMoneyRule)
            {
                return false;
            }

            decimal? customerPoint = context.Customer.Point;
            if (customerPoint == null || customerPoint <= 0)
            {
                return false;
            }

            // Only items the rule filter lets enjoy this model take part; handleRuleItem later
            // shrinks this same list as items are exchanged.
            IList<BasketItem> basketItems = context.HandlerContext.RuleFilter.basketItemsEnjoyDiscountModel(result.DiscountBasketItems, initDiscountCompositeGroup(context));
            if (basketItems == null || basketItems.Count == 0)
            {
                return false;
            }

            IList<long?> productUids = BasketItemUtil.getProductUids(basketItems);
            IList<CustomerPointExchangeRule> rules = DataProviderManager.DataProvider.getCustomerPointExchangeAvailableRules(context.UserId, 0, productUids);
            if (rules == null || rules.Count == 0)
            {
                return false;
            }

            // Sorting fixes the order in which rules compete for the limited point balance, since
            // earlier rules spend points first.
            sortRules(rules, basketItems);

            return handleRules(context, result, rules, basketItems, doCal);
        }

			private bool handleRules(DiscountContext context, DiscountResult result, IList<CustomerPointExchangeRule> rules, IList<BasketItem> basketItems, bool doCal)
			{
				// Expected items are the chosen matches for this model; when there are any, only
				// the rules they name are applied.
				IList<ExpectedMatchedRuleItem> expectedRuleItems = context.ExpectedRule.getSelectedExpectedMatch(getDiscountModelType(), result.getExpectedMatchedRuleItemCount());
				if (expectedRuleItems.Count > 0)
				{
					bool any = false;

					foreach (CustomerPointExchangeRule rule in rules)
					{
						for (int i = 0; i <= expectedRuleItems.Count - 1; i++)
						{
							ExpectedMatchedRuleItem expectedMatchedRuleItem = expectedRuleItems[i];
							ExpectedMatchingRuleItem expectedRuleItem = expectedMatchedRuleItem.ExpectedRuleItem;
							// Each matched expected item is consumed once and removed even if
							// handleRule returns false; stepping i back keeps the next item from
							// being skipped after RemoveAt shifts the list.
							if (rule.Uid == expectedRuleItem.RuleUid)
							{
								if (handleRule(context, result, rule, basketItems, expectedRuleItem, doCal))
								{
									any = true;
									if (!doCal)
									{
										return true;
									}
								}
								expectedRuleItems.RemoveAt(i);
								i -= 1;
							}
						}

						// Once every expected item is used, no remaining rule can match, so the
						// loop stops.
						if (expectedRuleItems.Count <= 0)
						{
							break;
						}
					}

					return any;
				}
				else
				{
					bool any = false;

					foreach (CustomerPointExchangeRule rule in rules)
					{
						if (handleRule(context, result, rule, basketItems, null, doCal))
						{
							any = true;
							if (!doCal)
							{
								return true;
							}
						}
					}

					return any;
				}
			}

				private bool handleRule(DiscountContext context, DiscountResult result, CustomerPointExchangeRule rule, IList<BasketItem> basketItems, ExpectedMatchingRuleItem expectedItem, bool doCal)
				{
					// Points already applied by earlier rules in this result are subtracted, so
					// all rules share one balance.
					decimal? remainCustomerPoint = context.Customer.Point - result.AppliedCustomerPoint;
					// Null here means no cap on exchanges for this rule.
					int? remainExchangeTimes = getStackableTimes(rule, expectedItem);

					DiscountCompositeGroup discountCompositeGroup = initDiscountCompositeGroup(context);
					discountCompositeGroup.DiscountModel.PromotionRuleConfiguration.CustomerPointExchangeRule = rule;

					IList<CustomerPointExchangeRuleItem> ruleItems = getRuleItems(rule);
					bool any = false;

					foreach (CustomerPointExchangeRuleItem ruleItem in ruleItems)
					{
						int? ruleItemExchangeTimes = getItemStackableTimes(ruleItem, expectedItem, remainExchangeTimes);
						// A zero count skips the item, for example when an expected item has
						// children and none of them names this rule item.
						if (ruleItemExchangeTimes == 0)
						{
							continue;
						}
						any = true;

						// In probe mode the first item with a non-zero count answers true before
						// any splitting or point use.
						if (!doCal)
						{
							return true;
						}

						ExchangeInfo exchangeInfo = new ExchangeInfo(remainCustomerPoint, ruleItemExchangeTimes);
						handleRuleItem(result, discountCompositeGroup, rule, ruleItem, basketItems, exchangeInfo);
						remainCustomerPoint = exchangeInfo.RemainCustomerPoint;

						if (remainCustomerPoint <= 0)
						{
							break;
						}

						if (remainExchangeTimes != null)
						{
							// Only the times actually used are deducted: with 5 remaining, an item
							// allowed 3 that leaves 1 unused reduces the cap to 3.
							remainExchangeTimes -= (ruleItemExchangeTimes - exchangeInfo.RemainExchangeTimes);
							if (remainExchangeTimes <= 0)
							{
								break;
							}
						}
					}

					return any;
				}

					private void handleRuleItem(DiscountResult result, DiscountCompositeGroup discountCompositeGroup, CustomerPointExchangeRule rule, CustomerPointExchangeRuleItem ruleItem, IList<BasketItem> basketItems, ExchangeInfo exchangeInfo)
					{
						// Walks backwards because exchanged split items are removed from this list
						// during the loop.
						for (int i=basketItems.Count - 1; i >= 0; i--)
						{
							BasketItem basketItem = basketItems[i];
							if (rule.GiftUid != basketItem.ProductUid)
							{
								continue;
							}
							if (basketItem.Quantity.GetValueOrDefault() < ruleItem.GiftQuantity)
							{
								continue;
							}

							// Example: quantity 5 with GiftQuantity 2 gives 2 times; with 300
							// points left and PointToExchange 200, the point cap below cuts it to
							// 1, so a quantity of 2 is split off.
							int times = (int)(basketItem.Quantity / ruleItem.GiftQuantity);
							if (exchangeInfo.RemainExchangeTimes != null && exchangeInfo.RemainExchangeTimes < times)
							{
								times = exchangeInfo.RemainExchangeTimes.Value;
							}
							if (ruleItem.PointToExchange != null)
							{
								times = Math.Min(times, (int)(exchangeInfo.RemainCustomerPoint / ruleItem.PointToExchange));
							}
							// The quantity check above guarantees at least one time, so a zero
							// here comes from the times or point cap and ends the whole item
							// instead of trying further lines.
							if (times <= 0)
							{
								return;
							}

							var quantity = ruleItem.GiftQuantity * (decimal)times;
							var splitItem = BasketItemUtil.splitBasketItem(result, basketItem, quantity);
							doExchange(result, ruleItem, discountCompositeGroup, splitItem , times);
							// The exchanged split item is taken out of the shared list so later
							// rule items and rules cannot exchange it again.
							basketItems.Remove(splitItem);

							// A null PointToExchange costs no points.
							exchangeInfo.RemainCustomerPoint = exchangeInfo.RemainCustomerPoint - (ruleItem.PointToExchange.GetValueOrDefault() * times);

							if (exchangeInfo.RemainExchangeTimes != null)
							{
								exchangeInfo.RemainExchangeTimes = exchangeInfo.RemainExchangeTimes - times;
								if (exchangeInfo.RemainExchangeTimes <= 0)
								{
									return;
								}
							}

							// Stops once the balance cannot pay for one more exchange of this
							// item.
							if (ruleItem.PointToExchange != null && ruleItem.PointToExchange > exchangeInfo.RemainCustomerPoint)
							{
								return;
							}
						}
					}

					private int? getItemStackableTimes(CustomerPointExchangeRuleItem ruleItem, ExpectedMatchingRuleItem expectedItem, int? remainExchangeTimes)
					{
						// The smaller of the expected count and the rule cap wins; a null side
						// sets no limit.
						int? itemExpectedTimes = getItemExpectedTimes(ruleItem, expectedItem);
						if (itemExpectedTimes != null)
						{
							if (remainExchangeTimes != null)
							{
								return Math.Min((int)itemExpectedTimes, (int)remainExchangeTimes);
							}
							return itemExpectedTimes;
						}
						return remainExchangeTimes;
					}

						private int? getItemExpectedTimes(CustomerPointExchangeRuleItem ruleItem, ExpectedMatchingRuleItem expectedItem)
						{
							if (expectedItem != null)
							{
								// When the expected item lists children, only a child whose
								// RuleUid equals this rule item's Uid gives a count, and an
								// unnamed item gets 0. Without children the parent's count applies
								// to every item.
								if (expectedItem.Items.Count > 0)
								{
									foreach (ExpectedMatchingRuleItem childItem in expectedItem.Items)
									{
										if (childItem.RuleUid == ruleItem.Uid)
										{
											return childItem.MatchCount;
										}
									}
									return 0;
								}
								else
								{
									return expectedItem.MatchCount;
								}
							}
							return null;
						}

					private List<CustomerPointExchangeRuleItem> getRuleItems(CustomerPointExchangeRule rule)
					{
						// A rule without items is treated as one item built from the rule-level
						// gift quantity, cash amount and points.
						if (rule.Items.Count == 0)
						{
							CustomerPointExchangeRuleItem ruleItem = new CustomerPointExchangeRuleItem()
							{
								GiftQuantity = rule.GiftQuantity,
								AmountToExchange = rule.AmountToExchange,
								PointToExchange = rule.PointToExchange
							};

							List<CustomerPointExchangeRuleItem> list = new List<CustomerPointExchangeRuleItem>();
							list.Add(ruleItem);
							return list;
						}
						return rule.Items;
					}

					private int? getStackableTimes(CustomerPointExchangeRule rule, ExpectedMatchingRuleItem expectedItem)
					{
						// The cap is the rule's remaining stock, then the per-person limit, then
						// the expected count, taking the minimum of whichever are set: MaxQuantity
						// 10 with 7 exchanged, person limit 2 and expected 5 gives 2.
						int? times = rule.MaxQuantity;
						if (times != null && rule.ExchangedQuantity != null)
						{
							times -= (int)rule.ExchangedQuantity;
						}

						if (rule.ExchangePersonLimit != null)
						{
							if (times != null)
							{
								times = Math.Min((int)times, (int)rule.ExchangePersonLimit);
							}
							else
							{
								times = rule.ExchangePersonLimit;
							}
						}

						if (expectedItem != null && expectedItem.MatchCount != null)
						{
							if (times != null)
							{
								times = Math.Min((int)times, (int)expectedItem.MatchCount);
							}
							else
							{
								times = expectedItem.MatchCount;
							}
						}

						return times;
					}

					private void doExchange(DiscountResult result, CustomerPointExchangeRuleItem ruleItem, DiscountCompositeGroup discountCompositeGroup, BasketItem basketItem, int exchangeTimes)
					{
						decimal? quantity = basketItem.Quantity;
						// getTotalPrice is used as a unit price here, since it is multiplied by
						// quantity and later compared with a per-unit cash price.
						decimal? credentialMoney = NumberUtil.getMoneyAfterRound(basketItem.getTotalPrice(DiscountMode.Enjoy_Promotion) * quantity);

						DiscountType discountType = DiscountType.CUSTOMER_POINT_EXCHANGE_PRODUCT_DISCOUNT;
						// Without a cash amount the whole line value is discounted as a product
						// exchange; with one, the customer pays AmountToExchange per exchange and
						// the rest is the money discount.
						decimal? discountMoney = credentialMoney;
						if (ruleItem.AmountToExchange != null && ruleItem.AmountToExchange != 0)
						{
							discountMoney = NumberUtil.getMoneyAfterRound(discountMoney - (ruleItem.AmountToExchange * exchangeTimes));
							discountType = DiscountType.CUSTOMER_POINT_EXCHANGE_MONEY_DISCOUNT;
						}

						decimal? credentialPrice = basketItem.getTotalPrice(DiscountMode.Enjoy_Promotion);
						// Example: unit price 30, quantity 2, AmountToExchange 10 and one exchange
						// give credential 60, discount 50, cash 10, cash price 5 and discount
						// price 25; the discount value is 10 / 60 x 100, about 16.67 before rate
						// rounding.
						decimal? cashMoney = credentialMoney - discountMoney;
						decimal? cashPrice = NumberUtil.getPriceAfterRound(cashMoney / quantity);
						decimal? discountPrice = credentialPrice - cashPrice;

						decimal? discountValue;
						if (credentialMoney.GetValueOrDefault() != 0)
						{
							discountValue = NumberUtil.getRateAfterRound((credentialMoney - discountMoney) / credentialMoney * 100);
						}
						else
						{
							// A zero-value line gets 100 rather than dividing by zero.
							discountValue = 100;
						}

						// The use count grows by exchanges, not units, so a 2-unit gift exchanged
						// once adds 1.
						discountCompositeGroup.addUseCount(exchangeTimes);

						DiscountComposite composite = new DiscountComposite(discountCompositeGroup, basketItem);
						composite.DiscountMode = DiscountMode.Enjoy_Promotion;
						composite.CalculateType = CalculateType.Money;

						composite.DiscountType = discountType;

						composite.Quantity = quantity;

						composite.DiscountPrice = discountPrice;

						composite.Discount = discountValue;
						composite.DiscountMoney = discountMoney;
						composite.CredentialMoney = credentialMoney;
						composite.CredentialPrice = credentialPrice;
						// Points spent are PointToExchange times exchanges, and null when the item
						// has no point price.
						composite.CustomerPoint = ruleItem.PointToExchange * exchangeTimes;
						composite.MoneyFromCustomerPoint = discountMoney;

						basketItem.addDiscountComposite(composite);
					}

				/// <summary>
				/// Mutable pair that handleRuleItem updates in place, so handleRule can read back
				/// the points and times left after an item.
				/// </summary>
				private class ExchangeInfo
				{
					private decimal? remainCustomerPoint;
					private int? remainExchangeTimes;

					public ExchangeInfo(decimal? remainCustomerPoint, int? remainExchangeTimes)
					{
						this.remainCustomerPoint = remainCustomerPoint;
						this.remainExchangeTimes = remainExchangeTimes;
					}

					public decimal? RemainCustomerPoint
					{
						get
						{
							return this.remainCustomerPoint;
						}
						set
						{
							this.remainCustomerPoint = value;
						}
					}

					public int? RemainExchangeTimes
					{
						get
						{
							return this.remainExchangeTimes;
						}
						set
						{
							this.remainExchangeTimes = value;
						}
					}
				}

			private void sortRules(IList<CustomerPointExchangeRule> customerPointExchangeRules, IList<BasketItem> basketItems)
			{
				// Sell prices keyed by product; for a repeated product the last line's price wins.
				IDictionary<long, decimal?> productPriceDict = new Dictionary<long, decimal?>();
				foreach (BasketItem item in basketItems)
				{
					productPriceDict[item.ProductUid] = item.SellPrice;
				}

				IDictionary<CustomerPointExchangeRule, decimal?> ruleDiscountPrice = new Dictionary<CustomerPointExchangeRule, decimal?>();
				foreach (CustomerPointExchangeRule rule in customerPointExchangeRules)
				{
					decimal? productSellPrice = decimal.Zero;

					// A gift not in the basket is priced at zero.
					if (!productPriceDict.TryGetValue(rule.GiftUid, out productSellPrice))
					{
						productSellPrice = decimal.Zero;
					}

					// Rules with items are ranked by the first item's cash amount only; a null
					// amount makes the key null.
					if (rule.Items.Count > 0)
					{
						ruleDiscountPrice[rule] = productSellPrice - rule.Items[0].AmountToExchange;
					}
					else
					{
						ruleDiscountPrice[rule] = productSellPrice - rule.AmountToExchange;
					}
				}

				(customerPointExchangeRules as List<CustomerPointExchangeRule>).Sort(new CustomerPointExchangeRuleComparator(customerPointExchangeRules, ruleDiscountPrice));
			}
			/// <summary>
			/// Compares rules by their precomputed key, breaking ties by position in the list
			/// before sorting, since List.Sort is not stable.
			/// </summary>
			private class CustomerPointExchangeRuleComparator : IComparer<CustomerPointExchangeRule>
			{
				private Dictionary<CustomerPointExchangeRule, int> ruleDict;
				private IDictionary<CustomerPointExchangeRule, decimal?> ruleDiscountPrice;

				public CustomerPointExchangeRuleComparator(IList<CustomerPointExchangeRule> rules, IDictionary<CustomerPointExchangeRule, decimal?> ruleDiscountPrice)
				{
					// Positions are captured at construction, before Sort reorders the list.
					ruleDict = new Dictionary<CustomerPointExchangeRule, int>(rules.Count);
					for (int i = 0; i < rules.Count; i++)
					{
						ruleDict[rules[i]] = i;
					}
					this.ruleDiscountPrice = ruleDiscountPrice;
				}

				public virtual int Compare(CustomerPointExchangeRule l, CustomerPointExchangeRule r)
				{
					decimal? lPrice = ruleDiscountPrice[l];
					decimal? rPrice = ruleDiscountPrice[r];

					// A null key is neither greater nor less, so such a pair falls back to the
					// original order.
					if (lPrice > rPrice)
					{
						return 1;
					}
					else if (lPrice < rPrice)
					{
						return -1;
					}
					else
					{
						return ruleDict[l] - ruleDict[r];
					}
				}
			}
	}
}
