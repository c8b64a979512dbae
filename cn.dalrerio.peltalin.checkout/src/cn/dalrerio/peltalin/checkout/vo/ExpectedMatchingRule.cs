/*
 * Keeps the expected matching items, which state which discounts a caller expects to apply, and
 * answers lookups against them during discount matching. The three init methods build an item
 * bound to a whole discount model type, to one rule, or to one rule plus basket items.
 * addExpectMatchIfNotMatch then adds it unless an item with the same match key is already in the
 * list. The match methods subtract counts already used, which are recorded in an exclude list, and
 * skip items with no count left. getSelectedExpectedMatch returns the selected items for one model
 * type and drops broader bindings when a narrower one shares the same rule uid.
 */
using System; 
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.util;

namespace cn.dalrerio.peltalin.checkout.vo
{
    [Serializable]
    public class ExpectedMatchingRule
    {
        private bool customPriority = false;

        private IList<ExpectedMatchingRuleItem> expectedRuleItems = new List<ExpectedMatchingRuleItem>();

        private decimal? totalAmount;

        private ExpectedMatchingRuleItem operateExpectedRuleItem;

        public ExpectedMatchingRuleItem OperateExpectedRuleItem
        {
            set
            {
                operateExpectedRuleItem = value;
            }
            get { return operateExpectedRuleItem; }
        }

        public bool CustomPriority
        {
            set
            {
                this.customPriority = value;
            }
            get
            {
                return customPriority;
            }
        }

        public virtual IList<ExpectedMatchingRuleItem> ExpectedRuleItems
        {
            set
            {
                this.expectedRuleItems = value;
            }
            get
            {
                return expectedRuleItems;
            }
        }

        public virtual decimal? TotalAmount
        {
            set
            {
                totalAmount = value;
            }
            get
            {
                return totalAmount;
            }

        }

        /// <summary>
        /// Builds a detached item bound to a discount model type with no rule uid; it joins the
        /// list only through addExpectMatchIfNotMatch. A null matchCount is kept as null, and the
        /// match methods' zero checks later let it through.
        /// </summary>
        public virtual ExpectedMatchingRuleItem initModelTypeExpect(DiscountContext context, DiscountModelType discountType,
            int? matchCount)
        {
            ExpectedMatchingRuleItem item = new ExpectedMatchingRuleItem();
            item.BindType = ExpectedMatchingBindType.ModelType;
            item.DiscountType = discountType;
            item.MatchCount = matchCount;
            return item;
        }

        /// <summary>
        /// Like initModelTypeExpect but also binds a rule uid, which is what
        /// matchExpectedMatchRuleType looks up.
        /// </summary>
        public virtual ExpectedMatchingRuleItem initRuleTypeExpect(DiscountContext context, DiscountModelType discountType,
            long ruleUid, int? matchCount)
        {
            ExpectedMatchingRuleItem item = new ExpectedMatchingRuleItem();
            item.BindType = ExpectedMatchingBindType.RuleType;
            item.DiscountType = discountType;
            item.RuleUid = ruleUid;
            item.MatchCount = matchCount;
            return item;
        }

        /// <summary>
        /// Also stores the caller's basket item list itself, not a copy; later changes to that list
        /// affect the item's match key only if they happen before getMatchKey first caches the key.
        /// </summary>
        public virtual ExpectedMatchingRuleItem initRuleAndBasketTypeExpect(DiscountContext context, DiscountModelType discountType, long ruleUid,
            IList<BasketItem> basketItems, int? matchCount)
        {
            ExpectedMatchingRuleItem item = new ExpectedMatchingRuleItem();
            item.BindType = ExpectedMatchingBindType.RuleAndBasketType;
            item.DiscountType = discountType;
            item.RuleUid = ruleUid;
            item.BasketItems = basketItems;
            item.MatchCount = matchCount;
            return item;
        }

        /// <summary>
        /// Looks up an item with the same match key. If one exists, that item is returned and the
        /// argument is not added; otherwise the argument is appended and returned. Callers should
        /// keep the returned item, since it may not be the one passed in.
        /// </summary>
        public virtual ExpectedMatchingRuleItem addExpectMatchIfNotMatch(ExpectedMatchingRuleItem expectedRuleItem)
        {
            ExpectedMatchingRuleItem expectedMatchingRuleItem = matchByKey(expectedRuleItem.getMatchKey());

            if (expectedMatchingRuleItem == null)
            {
                expectedRuleItems.Add(expectedRuleItem);
                return expectedRuleItem;
            }
            else
            {
                return expectedMatchingRuleItem;
            }
        }

        /// <summary>
        /// 匹配不能匹配的项目 </summary>
        /// <param name="expectedRuleItem"> </param>
        /// <param name="excludeRuleItems"> </param>
        /// <returns> </returns>
        private ExpectedMatchedRuleItem matchExcludeRuleItem(ExpectedMatchingRuleItem expectedRuleItem, IList<ExpectedMatchedRuleItem> excludeRuleItems)
        {
            // A null or empty exclude list means no count has been used yet.
            if (excludeRuleItems == null || !(excludeRuleItems.Count > 0))
            {
                return null;
            }
            //开始匹配
            foreach (ExpectedMatchedRuleItem expectedMatchedRuleItem in excludeRuleItems)
            {
                // Compares by reference, not by key, so an exclude entry has to wrap the same
                // instance that is held in the list.
                if (expectedMatchedRuleItem.ExpectedRuleItem == expectedRuleItem)
                {
                    return expectedMatchedRuleItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the count still available for an item. It is the full MatchCount when no exclude
        /// entry wraps the item, 0 when an exclude entry exists but MatchCount is null, and
        /// otherwise MatchCount minus that entry's ExpectedCount. Example: MatchCount 3 with an
        /// exclude entry of ExpectedCount 1 gives 2, and the same item with no exclude entry gives
        /// 3. A null MatchCount with no exclude entry returns null, which the callers' == 0 checks
        /// treat as available.
        /// </summary>
        public int? getMatchCount(ExpectedMatchingRuleItem expectedRuleItem, IList<ExpectedMatchedRuleItem> excludeRuleItems)
        {
            ExpectedMatchedRuleItem expectedMatchedRuleItem = matchExcludeRuleItem(expectedRuleItem, excludeRuleItems);

            if (expectedMatchedRuleItem == null)
            {
                return expectedRuleItem.MatchCount;
            }

            if (expectedRuleItem.MatchCount == null)
            {
                return 0;
            }

            return expectedRuleItem.MatchCount - expectedMatchedRuleItem.ExpectedCount;
        }

        /// <summary>
        /// Compares keys with string ==, which is ordinal value equality, and returns the first
        /// item whose key matches, or null. Each visited item computes and caches its key here if
        /// it has not done so already.
        /// </summary>
        public virtual ExpectedMatchingRuleItem matchByKey(String matchKey)
        {
            foreach (ExpectedMatchingRuleItem expectedRuleItem in expectedRuleItems)
            {
                if (expectedRuleItem.getMatchKey() == matchKey)
                {
                    return expectedRuleItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a new matched item for the first ModelType item in list order that has the given
        /// discount type and a remaining count other than 0, or null. A null selected accepts both
        /// selected and unselected items, while true or false keeps only items in that state. The
        /// matched item carries the remaining count, not the full MatchCount.
        /// </summary>
        public virtual ExpectedMatchedRuleItem matchExpectedMatchModelType(bool? selected,DiscountModelType discountType, IList<ExpectedMatchedRuleItem> excludeRuleItems)
        {
            foreach (ExpectedMatchingRuleItem expectedRuleItem in expectedRuleItems)
            {
                if (expectedRuleItem.BindType != ExpectedMatchingBindType.ModelType)
                    continue;

                if (expectedRuleItem.DiscountType != discountType)
                    continue;

                if (selected != null && selected != expectedRuleItem.Selected)
                    continue;

                int? matchCount = getMatchCount(expectedRuleItem, excludeRuleItems);
                if (matchCount == 0)
                {
                    continue;
                }

                return new ExpectedMatchedRuleItem(expectedRuleItem, matchCount);
            }
            return null;
        }

        /// <summary>
        /// Same search as matchExpectedMatchModelType, limited to RuleType items whose rule uid
        /// equals ruleUid; an item with a null RuleUid never matches, because lifted != against a
        /// long is then true.
        /// </summary>
        public virtual ExpectedMatchedRuleItem matchExpectedMatchRuleType(bool? selected ,DiscountModelType discountType, long ruleUid, IList<ExpectedMatchedRuleItem> excludeRuleItems)
        {
            foreach (ExpectedMatchingRuleItem expectedRuleItem in expectedRuleItems)
            {

                if (expectedRuleItem.BindType != ExpectedMatchingBindType.RuleType)
                    continue;

                if (expectedRuleItem.DiscountType != discountType)
                    continue;

                if (expectedRuleItem.RuleUid != ruleUid)
                    continue;

                if (selected != null && selected != expectedRuleItem.Selected)
                    continue;

                int? matchCount = getMatchCount(expectedRuleItem, excludeRuleItems);
                if (matchCount == 0)
                {
                    continue;
                }

                return new ExpectedMatchedRuleItem(expectedRuleItem, matchCount);
            }
            return null;
        }

        /// <summary>
        /// Adds one last test to the rule-type search: for every product in the item's own basket
        /// lines, the caller's basket must hold at least the expected quantity. The cheaper count
        /// check runs first.
        /// </summary>
        public virtual ExpectedMatchedRuleItem matchExpectedMatchGoodsType(bool? selected, DiscountModelType discountType, long ruleUid, IList<BasketItem> basketItems, IList<ExpectedMatchedRuleItem> excludeRuleItems)
        {
            foreach (ExpectedMatchingRuleItem expectedRuleItem in expectedRuleItems)
            {

                if (expectedRuleItem.BindType != ExpectedMatchingBindType.RuleAndBasketType)
                    continue;

                if (expectedRuleItem.DiscountType != discountType)
                    continue;

                if (expectedRuleItem.RuleUid != ruleUid)
                    continue;

                if (selected != null && selected != expectedRuleItem.Selected)
                    continue;

                int? matchCount = getMatchCount(expectedRuleItem, excludeRuleItems);
                if (matchCount == 0)
                {
                    continue;
                }

                if (!containExpectedBasketItems(expectedRuleItem, basketItems))
                {
                    continue;
                }

                return new ExpectedMatchedRuleItem(expectedRuleItem, matchCount);
            }
            return null;
        }

        /// <summary>
        /// For each product uid in the item's basket lines, sums the expected quantity and the
        /// quantity of that product in the given basket, and fails as soon as the basket holds
        /// less. Example: the item expects 2 of product 10 and the basket holds 1.5, giving false;
        /// a basket with 2 or more gives true. A basket with no line for the product counts as 0
        /// through GetValueOrDefault. An item with no basket lines gives true.
        /// </summary>
        private bool containExpectedBasketItems(ExpectedMatchingRuleItem expectedRuleItem, IList<BasketItem> basketItems)
        {
            bool contain = true;

            //全部购买单去掉预期消费单中的项目后是否数量有变动，有变动则为false
            IList<long?> excludeProductUids = BasketItemUtil.getProductUids(expectedRuleItem.BasketItems);
            foreach (long? uid in excludeProductUids)
            {
                long productUid = uid.Value;
                IList<BasketItem> tmpExcludeSkuBasketItems = BasketItemUtil.getItemsByProductUid(expectedRuleItem.BasketItems, productUid);
                decimal? excludeSkuQuantity = BasketItemUtil.getBasketTotalQuantity(tmpExcludeSkuBasketItems);
                IList<BasketItem> tmpSkuBasketItems = BasketItemUtil.getItemsByProductUid(basketItems, productUid);
                if (BasketItemUtil.getBasketTotalQuantity(tmpSkuBasketItems).GetValueOrDefault().CompareTo(excludeSkuQuantity) < 0)
                {
                    contain = false;
                    break;
                }
            }
            return contain;
        }

        /// <summary>
        /// Iterates from the end so that removals do not shift items still to be visited; it
        /// removes every item with that rule uid, whatever its bind type.
        /// </summary>
        public virtual void removeExpectMatch(long ruleUid)
        {
            for (int i = expectedRuleItems.Count - 1; i >= 0; i--)
            {
                ExpectedMatchingRuleItem item = expectedRuleItems[i];
                if (item.RuleUid == ruleUid)
                {
                    expectedRuleItems.Remove(item);
                }
            }
        }

        /// <summary>
        /// Works in two passes. The first collects a matched item for every selected item of the
        /// given discount type with a remaining count other than 0, and records a key built from
        /// its bind type and rule uid. The second walks back and drops broader bindings that share
        /// a rule uid with a narrower one. Example: if RuleType and RuleAndBasketType items for
        /// rule 8 are both selected, only the RuleAndBasketType one is returned.
        /// </summary>
        public virtual IList<ExpectedMatchedRuleItem> getSelectedExpectedMatch(DiscountModelType discountType,
            IList<ExpectedMatchedRuleItem> excludeRuleItems)
        {
            Dictionary<String, Boolean> selectedKeys = new Dictionary<String, Boolean>();
            IList<ExpectedMatchedRuleItem> matchedItems = new List<ExpectedMatchedRuleItem>();

            //开始规则预绑定+匹配
            foreach (ExpectedMatchingRuleItem item in expectedRuleItems)
            {
                //没有在折扣模型中启用
                if (!item.Selected)
                {
                    continue;
                }

                //検索したい折扣类型と異なった場合
                if (item.DiscountType != discountType)
                {
                    continue;
                }

                //内部ですでにマッチングされたことの予想と思われる
                if (item.BindType != ExpectedMatchingBindType.ModelType && item.BindType != ExpectedMatchingBindType.RuleType && item.BindType != ExpectedMatchingBindType.RuleAndBasketType)
                {
                    continue;
                }

                //バインドしてあるアイテムの数量を確認する
                int? matchCount = getMatchCount(item, excludeRuleItems);
                //数量がない場合はスキップ
                if (matchCount == 0)
                {
                    continue;
                }

                //マッチされたアイテムを作る
                ExpectedMatchedRuleItem matchedItem = new ExpectedMatchedRuleItem(item, matchCount);
                matchedItems.Add(matchedItem);

                //プロトロール名と規則アィDからハッシュキーを作る
                String key = matchedItem.ExpectedRuleItem.BindType.ToString() + matchedItem.ExpectedRuleItem.RuleUid.GetValueOrDefault();
                // Uses indexer assignment rather than Add, so a second item with the same key does
                // not throw.
                selectedKeys[key] = true;
            }

            //下から上に重複した規則とアイテムを削除する ============================
            //ここに発生するのは「特価」または「打折」と「キャンペーン」が同時に選択された場合、「特価」または「打折」は選択しないようにする
            for (int i = matchedItems.Count - 1; i >= 0; i--)
            {
                // Walking backward lets RemoveAt(i) delete without skipping the next item;
                // selectedKeys is not updated by removals, so every check sees all items from the
                // first pass.
                ExpectedMatchedRuleItem matchedItem = matchedItems[i];

                ExpectedMatchingRuleItem item = matchedItem.ExpectedRuleItem;
                ExpectedMatchingBindType bindType = item.BindType;

                switch (bindType)
                {
                    case ExpectedMatchingBindType.ModelType:

                        //単品また團に更にキャンペーンが存在している場合
                        String key = ExpectedMatchingBindType.RuleAndBasketType.ToString() + item.RuleUid.GetValueOrDefault();
                        if (selectedKeys.ContainsKey(key))
                        {
                            matchedItems.RemoveAt(i);
                            continue;
                        }

                        //团またはキャンペーンが更に存在する場合
                        key = ExpectedMatchingBindType.RuleType.ToString() + item.RuleUid.GetValueOrDefault();
                        if (selectedKeys.ContainsKey(key))
                        {
                            matchedItems.RemoveAt(i);
                            continue;
                        }

                        break;

                    case ExpectedMatchingBindType.RuleType:

                        //当前是团特价或打折，是否存在当前规则ID更高优先级的单品折扣或团折扣或单品特价或群特价或折后满减或折后折
                        key = ExpectedMatchingBindType.RuleAndBasketType.ToString() + item.RuleUid.GetValueOrDefault();
                        if (selectedKeys.ContainsKey(key))
                        {
                            matchedItems.RemoveAt(i);
                            continue;
                        }

                        break;
                    // RuleAndBasketType items, the narrowest binding, fall through here and are
                    // never removed in this loop.
                    default:
                        break;
                }


            }
            return matchedItems;
        }

        /// <summary>
        /// Returns a new list, in list order, of every item whose Selected is false; the items
        /// themselves are shared with this rule, not copied.
        /// </summary>
        public IList<ExpectedMatchingRuleItem> getExcludes()
        {
            IList<ExpectedMatchingRuleItem> excludes = new List<ExpectedMatchingRuleItem>();

            foreach (ExpectedMatchingRuleItem item in expectedRuleItems)
            {
                if (!item.Selected)
                {
                    excludes.Add(item);
                }
            }

            return excludes;
        }
    }

}
