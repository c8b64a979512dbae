/*
 * Static helpers for a checkout's basket items. They look up, group and count items by product
 * uid, and deep-copy item lists so that discount composite groups shared between items stay shared
 * among the copies. They split items into quantity-1 pieces and merge items with the same group
 * key, and they parse "uid:quantity|uid:quantity" strings into items or maps. They also add up
 * per-item money figures and recompute a DiscountComposite's price, money and rate from one of the
 * three. Finally, getRounding works out how much a payable total changes under the context's
 * rounding type, after needRounding checks the chosen pay methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cn.dalrerio.peltalin.checkout.discount;
using cn.dalrerio.peltalin.checkout.discount.rule.promotion;
using cn.dalrerio.peltalin.checkout.vo;
namespace cn.dalrerio.peltalin.checkout.util {
    /// <summary>
    /// The class holds no state. splitBasketItem and both mergeBasketItems overloads change
    /// result.DiscountBasketItems as a side effect, so callers that keep indexes into that list
    /// must refresh them afterwards.
    /// </summary>
    public class BasketItemUtil {
        /// <summary>
        /// Scans in list order and returns the first item whose ProductUid matches, or null when
        /// none does; use getItemsByProductUid when a product can occupy several lines.
        /// </summary>
        public static BasketItem getItemByProductUid(IList<BasketItem> basketItems, long productUid) {
            for (int i = 0; i < basketItems.Count; i++) {
                BasketItem bi = basketItems[i];
                if (bi.ProductUid == productUid) {
                    return bi;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns every matching item in input order; the list is empty, not null, when nothing
        /// matches.
        /// </summary>
        public static IList<BasketItem> getItemsByProductUid(IList<BasketItem> basketItems, long productUid) {
            IList<BasketItem> result = new List<BasketItem>();
            for (int i = 0; i < basketItems.Count; i++) {
                BasketItem bi = basketItems[i];
                if (bi.ProductUid == productUid) {
                    result.Add(bi);
                }
            }
            return result;
        }
        /// <summary>
        /// Each product uid maps to its items in the order they appear in the input, so the first
        /// element of each list is that product's earliest line.
        /// </summary>
        public static IDictionary<long, IList<BasketItem>> groupItemsByProductUid(IList<BasketItem> basketItems) {
            IDictionary<long, IList<BasketItem>> result = new Dictionary<long, IList<BasketItem>>();
            foreach (BasketItem basketItem in basketItems) {
                long productUid = basketItem.ProductUid;
                IList<BasketItem> basketItemsInProduct = null;
                if (!result.TryGetValue(productUid, out basketItemsInProduct)) {
                    basketItemsInProduct = new List<BasketItem>();
                    result[productUid] = basketItemsInProduct;
                }
                basketItemsInProduct.Add(basketItem);
            }
            return result;
        }
        public static IDictionary<long, decimal?> groupQuantityByProductUid(IList<BasketItem> basketItems) {
            IDictionary<long, decimal?> result = new Dictionary<long, decimal?>();
            foreach (BasketItem basketItem in basketItems) {
                long productUid = basketItem.ProductUid;
                decimal? totalQuantity;
                if (!result.TryGetValue(productUid, out totalQuantity)) {
                    totalQuantity = 0.0M;
                }
                result[productUid] = totalQuantity + basketItem.Quantity;
            }
            return result;
        }
        /// <summary>
        /// Returns 0.0 for an empty collection; a null Quantity on any item turns the whole total
        /// null.
        /// </summary>
        public static decimal? getBasketTotalQuantity(ICollection<BasketItem> basketItems) {
            decimal? total = 0.0M;
            foreach (BasketItem basketItem in basketItems) {
                total = total + basketItem.Quantity;
            }
            return total;
        }
        /// <summary>
        /// Same sum as the overload above, counting only lines of the given product; it returns 0.0
        /// when none match.
        /// </summary>
        public static decimal? getBasketTotalQuantity(ICollection<BasketItem> basketItems, long productUid) {
            decimal? total = 0.0M;
            foreach (BasketItem basketItem in basketItems) {
                if (basketItem.ProductUid == productUid) {
                    total = total + basketItem.Quantity;
                }
            }
            return total;
        }
        /// <summary>
        /// One clonedGroups map is shared across all items. When composites on different items
        /// point at the same original group, the first item to meet that group clones it, and later
        /// items reuse the clone, so the copies share groups exactly as the originals did.
        /// </summary>
        public static IList<BasketItem> deepcopy(IList<BasketItem> items) {
            IList<BasketItem> result = new List<BasketItem>();
            IDictionary<DiscountCompositeGroup, DiscountCompositeGroup> clonedGroups = new Dictionary<DiscountCompositeGroup, DiscountCompositeGroup>();
            foreach (BasketItem item in items) {
                result.Add(deepcopy(item, clonedGroups));
            }
            return result;
        }
        private static BasketItem deepcopy(BasketItem item, IDictionary<DiscountCompositeGroup, DiscountCompositeGroup> clonedGroups) {
            // The clone's additional price items are replaced below with a new list of cloned
            // entries, so changes to them do not reach the source item's entries.
            BasketItem newItem = (BasketItem)item.Clone();
            IList<AdditionalPriceItem> addItems = new List<AdditionalPriceItem>();
            foreach (AdditionalPriceItem addItem in newItem.AdditionalPriceItems) {
                AdditionalPriceItem newAddItem = (AdditionalPriceItem)addItem.Clone();
                addItems.Add(newAddItem);
            }
            newItem.AdditionalPriceItems = addItems;
            // The composite list is read before being reset to empty. This method never adds to
            // the new list itself, so each cloned composite reaches it, if at all, through bind().
            IList<DiscountComposite> dcs = newItem.DiscountComposites;
            newItem.DiscountComposites = new List<DiscountComposite>();
            foreach (DiscountComposite dc in dcs) {
                DiscountCompositeGroup groupItem = dc.DiscountCompositeGroup;
                DiscountCompositeGroup newGroup = null;
                // The lookup uses the original group as the key. Only the first composite seen for
                // a group creates its clone, which keeps one cloned group per original across the
                // whole deepcopy call.
                if (!clonedGroups.TryGetValue(groupItem, out newGroup)) {
                    newGroup = (DiscountCompositeGroup)groupItem.Clone();
                    clonedGroups[groupItem] = newGroup;
                    // Fresh list objects stop adds or removes on the cloned group from touching
                    // the source group's lists; the elements themselves are the same references.
                    // DiscountComposites starts empty so that only the cloned composites can be
                    // attached to the new group.
                    newGroup.ExpectedRuleItems = new List<ExpectedMatchedRuleItem>(newGroup.ExpectedRuleItems);
                    newGroup.CombinedDiscountModels = new List<DiscountModel>(newGroup.CombinedDiscountModels);
                    newGroup.DiscountComposites = new List<DiscountComposite>();
                }
                DiscountComposite newdc = (DiscountComposite)dc.Clone();
                // The clone must point at the new group and the new item before bind() runs, or it
                // would bind to the originals.
                newdc.DiscountCompositeGroup = newGroup;
                newdc.BasketItem = newItem;
                newdc.bind();
            }
            return newItem;
        }
        public static IList<BasketItem> splitBasketItems(DiscountResult discountResult, IList<BasketItem> basketItems) {
            IList<BasketItem> result = new List<BasketItem>();
            foreach (BasketItem basketItem in basketItems) {
                // Only items with DisableMergeAndSplit equal to 0 are split; all other items pass
                // through whole.
                if (basketItem.DisableMergeAndSplit == 0) {
                    // The loop exits only once the remaining Quantity is 1 or less, so it relies
                    // on splitByQuantity lowering basketItem's quantity each time. If each split
                    // takes 1 off, quantity 2.5 yields two split pieces followed by the original
                    // holding 0.5. A null Quantity fails the comparison and is added as is.
                    while (true) {
                        if (basketItem.Quantity > 1M) {
                            BasketItem splittedBasketItem = basketItem.splitByQuantity(1M);
                            result.Add(splittedBasketItem);
                        } else {
                            result.Add(basketItem);
                            break;
                        }
                    }
                } else {
                    result.Add(basketItem);
                }
            }
            return result;
        }
        public static BasketItem splitBasketItem(DiscountResult result, BasketItem basketItem, decimal? quantity) {
            // Null quantities count as 0 here. If the requested quantity covers the whole item
            // (item 5, request 5 or more), the original is returned and nothing is inserted.
            decimal itemQuantity = basketItem.Quantity.GetValueOrDefault();
            decimal splitQuantity = quantity.GetValueOrDefault();
            if (splitQuantity >= itemQuantity) {
                return basketItem;
            }
            BasketItem newBasketItem = basketItem.splitByQuantity(quantity);
            // The new piece goes in just before the original, so basketItem must already be in
            // DiscountBasketItems. IndexOf returns -1 otherwise, and Insert then throws
            // ArgumentOutOfRangeException.
            result.DiscountBasketItems.Insert(result.DiscountBasketItems.IndexOf(basketItem), newBasketItem);
            return newBasketItem;
        }
        public static BasketItem mergeBasketItems(DiscountResult result, BasketItem basketItem1, BasketItem basketItem2) {
            // basketItem1 takes over basketItem2's quantity and stays in the list. basketItem2 is
            // dropped from DiscountBasketItems, and List.Remove does nothing if it is not there.
            basketItem1.mergeByQuantity(basketItem2);
            result.DiscountBasketItems.Remove(basketItem2);
            return basketItem1;
        }
        public static bool shallMergeBasketItemExceptMatchKey(DiscountResult result, BasketItem basketItem1, BasketItem basketItem2) {
            // Items from different batches are refused when basketItem1 has DisableMergeAndSplit
            // equal to 1; basketItem2's flag is not checked. Two null batch uids compare equal
            // under lifted comparison, so they count as the same batch.
            long? batchUid1 = basketItem1.BatchUid;
            long? batchUid2 = basketItem2.BatchUid;
            if (batchUid1 != batchUid2) {
                if (basketItem1.DisableMergeAndSplit == 1) {
                    return false;
                }
            }
            // A SPLIT merge type in the context blocks every merge, whatever the batches.
            if (result.DiscountContext.MergeOrSplitType == BasketItemDiscountMergeType.SPLIT) {
                return false;
            }
            return true;
        }
        public static IList<BasketItem> mergeBasketItems(DiscountResult result, IList<BasketItem> basketItems) {
            IList<BasketItem> mergedItems = new List<BasketItem>();
            IDictionary<string, IList<BasketItem>> items = new Dictionary<string, IList<BasketItem>>();
            // Iterating a copy matters because mergeBasketItems removes entries from
            // result.DiscountBasketItems. If the caller passes that same list, looping over it
            // directly would throw InvalidOperationException once it changes.
            IList<BasketItem> temp = new List<BasketItem>(basketItems);
            foreach (BasketItem basketItem in temp) {
                string groupKey = basketItem.getGroupKey();
                IList<BasketItem> sameTypeItems = null;
                if (!items.TryGetValue(groupKey, out sameTypeItems)) {
                    sameTypeItems = new List<BasketItem>();
                    items[groupKey] = sameTypeItems;
                }
                bool isMerged = false;
                // An item merges into the earliest kept item with the same group key that
                // shallMergeBasketItemExceptMatchKey allows. For example, with A and B sharing a
                // key and C under another key, B merges into A and the result is [A, C].
                foreach (BasketItem mergedItem in sameTypeItems) {
                    if (!shallMergeBasketItemExceptMatchKey(result, mergedItem, basketItem)) {
                        continue;
                    }
                    mergeBasketItems(result, mergedItem, basketItem);
                    isMerged = true;
                    break;
                }
                // An item that merged nowhere becomes a merge target for later items with its key
                // and is returned; merged-away items are left out of the returned list.
                if (!isMerged) {
                    sameTypeItems.Add(basketItem);
                    mergedItems.Add(basketItem);
                }
            }
            return mergedItems;
        }
        public static IList<BasketItem> parseBasketItems(string productsAndCount) {
            IList<BasketItem> result = new List<BasketItem>();
            if (productsAndCount == null || productsAndCount.Length == 0) {
                return result;
            }
            //parse
            string[] productCounts = StringHelperClass.Split(productsAndCount, "|", true);
            foreach (string productCount in productCounts) {
                string[] subsets = StringHelperClass.Split(productCount, ":", true);
                // Entries with fewer than two parts are skipped, and any parts after the second
                // are ignored.
                if (subsets.Length < 2) {
                    continue;
                }
                // Convert.ToInt64 and Decimal.Parse throw FormatException on non-numeric text, and
                // Decimal.Parse reads the number under the current culture.
                long productUid = Convert.ToInt64(subsets[0]);
                decimal quantity = Decimal.Parse(subsets[1]);
                BasketItem basketItem = new BasketItem();
                // Every parsed entry gets its own BatchUid from NumberUtil.createUid().
                // "101:2|205:1.5" gives two items, and a product uid that repeats gives separate
                // items rather than one summed line.
                basketItem.BatchUid = NumberUtil.createUid();
                basketItem.ProductUid = productUid;
                basketItem.Quantity = quantity;
                result.Add(basketItem);
            }
            return result;
        }
        public static IDictionary<long, decimal> parseProductAndCount(string productsAndCount) {
            IDictionary<long, decimal> result = new Dictionary<long, decimal>();
            if (productsAndCount == null || productsAndCount.Length == 0) {
                return result;
            }
            //parse
            string[] productCounts = StringHelperClass.Split(productsAndCount, "|", true);
            foreach (string productCount in productCounts) {
                string[] subsets = StringHelperClass.Split(productCount, ":", true);
                // Uses the same "uid:quantity|…" format and skipping rules as parseBasketItems.
                if (subsets.Length < 2) {
                    continue;
                }
                long productUid = Convert.ToInt64(subsets[0]);
                decimal quantity = Decimal.Parse(subsets[1]);
                // A repeated uid overwrites the earlier quantity, so "101:2|101:3" gives 101 → 3;
                // groupQuantityByProductUid sums instead.
                result[productUid] = quantity;
            }
            return result;
        }
        public static IList<long?> getProductUids(IList<BasketItem> basketItems) {
            IList<long?> result = new List<long?>();
            foreach (BasketItem basketItem in basketItems) {
                // Keeps distinct uids in first-seen order. List.Contains scans the whole list each
                // time, so the cost grows with the square of the item count.
                if (!result.Contains(basketItem.ProductUid)) {
                    result.Add(basketItem.ProductUid);
                }
            }
            return result;
        }
        //==================total============================
        /// <summary>
        /// 获取优惠总金额
        /// </summary>
        public static decimal? totalDiscountMoney(DiscountMode? discountMode, SubjectType? subjectType, ICollection<BasketItem> discountBasketItems) {
            // Like the other totals below, this starts at 0.0 and adds each item's figure, so an
            // empty collection gives 0.0 and any item returning null makes the total null.
            decimal? discount = 0.0M;
            foreach (BasketItem item in discountBasketItems) {
                decimal? current = item.getTotalDiscountMoney(discountMode, subjectType);
                discount = discount + current;
            }
            return discount;
        }
        public static decimal? totalOriginalMoney(DiscountMode? discountMode, ICollection<BasketItem> discountBasketItems) {
            decimal? total = 0.0M;
            foreach (BasketItem item in discountBasketItems) {
                // Each item works out its own original money for the given discount mode, and this
                // loop only adds those figures up.
                decimal? current = item.getTotalOriginalMoney(discountMode);
                total = total + current;
            }
            return total;
        }
        public static decimal? totalOriginalMoneyWithTax(DiscountMode? discountMode, ICollection<BasketItem> discountBasketItems) {
            decimal? total = 0.0M;
            foreach (BasketItem item in discountBasketItems) {
                // The tax-inclusive and tax-exclusive variants here and below differ only in which
                // per-item getter they add up.
                decimal? current = item.getTotalOriginalMoneyWithTax(discountMode);
                total = total + current;
            }
            return total;
        }
        public static decimal? totalOriginalMoneyWithoutTax(DiscountMode? discountMode, ICollection<BasketItem> discountBasketItems) {
            decimal? total = 0.0M;
            foreach (BasketItem item in discountBasketItems) {
                decimal? current = item.getTotalOriginalMoneyWithoutTax(discountMode);
                total = total + current;
            }
            return total;
        }
        public static decimal? totalMoney(DiscountMode? discountMode, ICollection<BasketItem> discountBasketItems) {
            decimal? total = 0.0M;
            foreach (BasketItem item in discountBasketItems) {
                // Sums each item's getTotalMoney for the mode; the tax-split versions follow the
                // same pattern.
                decimal? current = item.getTotalMoney(discountMode);
                total = total + current;
            }
            return total;
        }
        public static decimal? totalMoneyWithTax(DiscountMode? discountMode, ICollection<BasketItem> discountBasketItems) {
            decimal? total = 0.0M;
            foreach (BasketItem item in discountBasketItems) {
                decimal? current = item.getTotalMoneyWithTax(discountMode);
                total = total + current;
            }
            return total;
        }
        public static decimal? totalMoneyWithoutTax(DiscountMode? discountMode, ICollection<BasketItem> discountBasketItems) {
            decimal? total = 0.0M;
            foreach (BasketItem item in discountBasketItems) {
                decimal? current = item.getTotalMoneyWithoutTax(discountMode);
                total = total + current;
            }
            return total;
        }
        /// <summary>
        /// Takes no discount mode: it adds the items' plain sell money, and the next method adds
        /// their sell money after discount.
        /// </summary>
        public static decimal? totalSellMoney(ICollection<BasketItem> discountBasketItems) {
            decimal? total = 0.0M;
            foreach (BasketItem item in discountBasketItems) {
                decimal? current = item.getSellMoney();
                total = total + current;
            }
            return total;
        }
        public static decimal? totalSellMoneyAfterDiscount(ICollection<BasketItem> discountBasketItems) {
            decimal? total = 0.0M;
            foreach (BasketItem item in discountBasketItems) {
                decimal? current = item.getSellMoneyAfterDiscount();
                total = total + current;
            }
            return total;
        }
        public static decimal? totalTaxMoney(DiscountMode? discountMode, ICollection<BasketItem> discountBasketItems) {
            decimal? total = 0.0M;
            foreach (BasketItem item in discountBasketItems) {
                // Adds each item's tax money under the given discount mode.
                decimal? current = item.getTotalTaxMoney(discountMode);
                total = total + current;
            }
            return total;
        }
        public static decimal? totalAdditionalMoney(DiscountMode? discountMode, ICollection<BasketItem> discountBasketItems) {
            decimal? total = 0.0M;
            foreach (BasketItem item in discountBasketItems) {
                // Passes null as the second argument to every per-item call, as
                // totalOriginalAdditionalMoney does below.
                decimal? current = item.getTotalAdditionalMoney(discountMode, null);
                total = total + current;
            }
            return total;
        }
        public static decimal? totalOriginalAdditionalMoney(DiscountMode? discountMode, ICollection<BasketItem> discountBasketItems) {
            decimal? total = 0.0M;
            foreach (BasketItem item in discountBasketItems) {
                decimal? current = item.getTotalOriginalAdditionalMoney(discountMode, null);
                total = total + current;
            }
            return total;
        }
        public static bool isMatchDiscountModel(IList<DiscountModel> discountModels, DiscountModel targetDiscountModel) {
            // A null or empty list matches nothing. Otherwise the search stops at the first model
            // whose isMatch accepts the target, with the call made on the list element.
            if (discountModels == null) { return false; }
            foreach (DiscountModel discountModel in discountModels) {
                if (discountModel.isMatch(targetDiscountModel)) {
                    return true;
                }
            }
            return false;
        }
        public static IList<BasketItem> filterByShoppingCard(IList<BasketItem> basketItems, ShoppingCard shoppingCard) {
            // Works on a copy, so removals never change the caller's list.
            IList<BasketItem> result = new List<BasketItem>(basketItems);
            if (shoppingCard.SelectionRule != null) {
                // A selection rule, when present, takes over entirely and the category bases are
                // ignored.
                result = ShoppingCardProductSelectionFilter.filter(result, shoppingCard.SelectionRule);
            } else {
                // Walking backwards means each removal shifts only positions already visited. An
                // item survives when its CategoryUid equals that of any basis, so an empty basis
                // list removes every item.
                for (int i = result.Count - 1; i >= 0; i--) {
                    BasketItem basketItem = result[i];
                    bool categoryMatched = false;
                    foreach (ShoppingCardBasis basis in shoppingCard.ShoppingCardBasiss) {
                        if (basis.CategoryUid == basketItem.CategoryUid) {
                            categoryMatched = true;
                            break;
                        }
                    }
                    if (!categoryMatched) {
                        result.Remove(basketItem);
                    }
                }
            }
            return result;
        }
        public static List<DiscountCompositeGroup> getDiscountCompositeGroups(IList<BasketItem> basketItems) {
            List<DiscountCompositeGroup> discountCompositeGroups = new List<DiscountCompositeGroup>();
            foreach (BasketItem item in basketItems) {
                foreach (DiscountComposite discountComposite in item.DiscountComposites) {
                    // Collects each distinct group once, in the order first met across items and
                    // their composites; List.Contains decides "distinct" by the group's Equals.
                    if (!discountCompositeGroups.Contains(discountComposite.DiscountCompositeGroup)) {
                        discountCompositeGroups.Add(discountComposite.DiscountCompositeGroup);
                    }
                }
            }
            return discountCompositeGroups;
        }
        public static void calByMoney(DiscountComposite dc) {
            // Works from DiscountMoney back to the other two fields. With CredentialPrice 10,
            // Quantity 3, CredentialMoney 30 and DiscountMoney 24, subtractMoney is 6,
            // DiscountPrice becomes 10 − 2 = 8 and Discount becomes 20. Quantity is a divisor with
            // no zero check, and a zero CredentialMoney sets Discount to 100 instead of dividing.
            var subtractMoney = dc.CredentialMoney - dc.DiscountMoney;
            dc.DiscountPrice = dc.CredentialPrice - NumberUtil.getPriceAfterRound(subtractMoney / dc.Quantity);
            dc.Discount = dc.CredentialMoney != 0 ? NumberUtil.getRateAfterRound((subtractMoney / dc.CredentialMoney) * 100) : 100;
        }
        public static void calByPrice(DiscountComposite dc) {
            // The reverse path from DiscountPrice. With price 10, discount price 8 and quantity 3,
            // subtractPrice is 2, so DiscountMoney is 30 − 6 = 24 and Discount is 20. A zero
            // CredentialPrice gives Discount 100.
            var subtractPrice = dc.CredentialPrice - dc.DiscountPrice;
            dc.DiscountMoney = dc.CredentialMoney - NumberUtil.getMoneyAfterRound(subtractPrice * dc.Quantity);
            dc.Discount = dc.CredentialPrice != 0 ? NumberUtil.getRateAfterRound((subtractPrice / dc.CredentialPrice) * 100) : 100;
        }
        public static void calByDiscount(DiscountComposite dc) {
            // Discount is the percentage taken off. The per-unit reduction is rounded first and
            // then multiplied, so a Discount of 20 on price 10 and quantity 3 takes 2 per unit and
            // leaves DiscountPrice 8 and DiscountMoney 24. Because of the early rounding, the
            // total can differ from rounding the whole reduction once.
            var discountPrice = NumberUtil.getPriceAfterRound((dc.CredentialPrice * dc.Discount / 100));
            var multipliedMoney = NumberUtil.getMoneyAfterRound(discountPrice * dc.Quantity);
            dc.DiscountPrice = dc.CredentialPrice - discountPrice;
            dc.DiscountMoney = dc.CredentialMoney - multipliedMoney;
        }
        public static bool needRounding(DiscountContext context) {
            // The checks run in this order. No chosen pay methods list at all means rounding
            // applies, and so does an empty limit string. With a limit set, an empty chosen list
            // means no rounding.
            if (context.ChoosePaymethods == null) {
                return true;
            }
            if (context.BalanceWipeLimitPayMethods == null || context.BalanceWipeLimitPayMethods.Length <= 0) {
                return true;
            }
            if (context.ChoosePaymethods.Count <= 0) {
                return false;
            }
            var payMethodCodes = context.ChoosePaymethods.Select(it => it.Code).ToList();
            // The limit string is a comma-separated list of integer codes. int.Parse throws
            // FormatException on any blank or non-numeric entry, such as one left by a trailing
            // comma.
            var filterPayMethodCodes = context.BalanceWipeLimitPayMethods.Split(',').ToList().Select(paymethod => int.Parse(paymethod)).ToList();
            // With a limit of "1,3", chosen codes [2, 3] turn rounding on and [2] alone turns it
            // off.
            foreach (var payMethodCode in payMethodCodes) {
                if (filterPayMethodCodes.Contains(payMethodCode)) {
                    return true;
                }
            }
            return false;
        }
        public static decimal? getRounding(DiscountContext context, decimal? total) {
            // A return of 0 means the total is left as it is.
            if (!needRounding(context)) {
                return 0.0M;
            }
            var wipeType = context.RoundingType;
            var wipeTotal = total;
            var wipe = 0.0M;
            // Null, zero and negative totals skip every branch and give 0. A RoundingType no
            // branch handles leaves wipeTotal equal to total, which also gives 0.
            if (total > 0) {
                if (wipeType == RoundingType.ROUNDING_FEN) {
                    // Rounds to two decimals with midpoints going away from zero, so 12.345
                    // becomes 12.35.
                    wipeTotal = Math.Round(total.GetValueOrDefault(), 2, MidpointRounding.AwayFromZero);
                } else if (wipeType == RoundingType.ROUNDING_JIAO) {
                    // One decimal: 12.37 becomes 12.4.
                    wipeTotal = Math.Round(total.GetValueOrDefault(), 1, MidpointRounding.AwayFromZero);
                } else if (wipeType == RoundingType.ROUNDING_YUAN) {
                    // Whole units: 12.5 becomes 13.
                    wipeTotal = Math.Round(total.GetValueOrDefault(), MidpointRounding.AwayFromZero);
                } else if (wipeType == RoundingType.WIPE_ZERO_FEN) {
                    // Truncates to one decimal, so 12.37 becomes 12.3.
                    wipeTotal = Math.Truncate((total.GetValueOrDefault()) * 10) * 0.1M;
                } else if (wipeType == RoundingType.WIPE_ZERO_JIAO) {
                    // Drops all decimals, so 12.37 becomes 12.
                    wipeTotal = Math.Truncate((total.GetValueOrDefault()));
                } else if (wipeType == RoundingType.MEDIAN_DOWN) {
                    var halfTenth = 0.05M;
                    // belowTenth is the part below one decimal place, for example 0.07 out of 12.37.
                    // Each branch below uses it to snap the total to a multiple of 0.05.
                    var belowTenth = total.GetValueOrDefault() - (Math.Truncate((total.GetValueOrDefault()) * 10) * 0.1M);
                    // Rounds down to the multiple of 0.05 at or below the total: 12.33 becomes
                    // 12.30 and 12.37 becomes 12.35.
                    if (belowTenth == decimal.Zero) {
                        wipeTotal = total;
                    } else if (belowTenth < halfTenth) {
                        wipeTotal = total - belowTenth;
                    } else if (belowTenth == halfTenth) {
                        wipeTotal = total;
                    } else {
                        wipeTotal = total - belowTenth + halfTenth;
                    }
                } else if (wipeType == RoundingType.MEDIAN) {
                    var belowTenth = total.GetValueOrDefault() - (Math.Truncate((total.GetValueOrDefault()) * 10) * 0.1M);
                    if (belowTenth == decimal.Zero) {
                        wipeTotal = total;
                    } else {
                        // This expression works out to 0.05: 0.05 / 0.01 is 5, times 10 is 50,
                        // truncated is 50, and divided by 1000 is 0.05.
                        var halfTenth = Math.Truncate(0.05M / 0.01M * 10) / 1000;
                        // Any nonzero part below the tenth is replaced by 0.05, so both 12.32 and
                        // 12.37 become 12.35.
                        wipeTotal = total - belowTenth + halfTenth;
                    }
                } else if (wipeType == RoundingType.MEDIAN_UP) {
                    decimal halfTenth = (0.05M);
                    var belowTenth = total.GetValueOrDefault() - (Math.Truncate((total.GetValueOrDefault()) * 10) * 0.1M);
                    // Rounds up to the next multiple of 0.05: 12.32 becomes 12.35 and 12.37
                    // becomes 12.40.
                    if (belowTenth == decimal.Zero) {
                        wipeTotal = total;
                    } else if (belowTenth < halfTenth) {
                        wipeTotal = total - belowTenth + halfTenth;
                    } else if (belowTenth == halfTenth) {
                        wipeTotal = total;
                    } else {
                        wipeTotal = total - belowTenth + halfTenth + halfTenth;
                    }
                } else if (wipeType == RoundingType.THREE_HALF_DOWN) {
                    var lowerBound = 0.02M;
                    var halfTenth = 0.05M;
                    var upperBound = 0.07M;
                    var belowTenth = total.GetValueOrDefault() - (Math.Truncate((total.GetValueOrDefault()) * 10) * 0.1M);
                    // Parts up to 0.02 go down to the tenth, parts up to 0.07 go to 0.05, and
                    // larger parts go up to the next tenth: 12.32 becomes 12.30, 12.36 becomes
                    // 12.35 and 12.38 becomes 12.40.
                    if (belowTenth == decimal.Zero) {
                        wipeTotal = total;
                    } else if (belowTenth <= lowerBound) {
                        wipeTotal = total - belowTenth;
                    } else if (belowTenth <= upperBound) {
                        wipeTotal = total - belowTenth + halfTenth;
                    } else {
                        wipeTotal = total - belowTenth + halfTenth + halfTenth;
                    }
                }
                // The result is the amount removed from the total. It is positive when the total
                // was lowered (12.37 to 12.35 gives 0.02) and negative when it was raised (12.37
                // to 12.40 gives −0.03).
                wipe = total.GetValueOrDefault() - wipeTotal.GetValueOrDefault();
            }
            return wipe;
        }
    }
}
