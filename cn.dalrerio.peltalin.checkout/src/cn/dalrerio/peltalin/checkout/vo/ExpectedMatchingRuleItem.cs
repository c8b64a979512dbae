/*
 * Describes one expected discount match: how it is bound, its discount type and rule, the basket
 * lines and count it expects, child items, and selection, display and effect flags. getMatchKey
 * turns the binding into a canonical string so that equal expectations can be found, and the
 * string is computed once and then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace cn.dalrerio.peltalin.checkout.vo
{
    [Serializable]
    public class ExpectedMatchingRuleItem : ICloneable
    {

        private ExpectedMatchingBindType bindType;

        private int? priority = null;

        /// <summary>
        /// Child items whose match keys are appended to this item's key, so the key depends on the
        /// whole tree.
        /// </summary>
        private List<ExpectedMatchingRuleItem> items = new List<ExpectedMatchingRuleItem>();

        private DiscountModelType discountType;

        private String ruleName;

        private long? ruleUid;

        private IList<BasketItem> basketItems = new List<BasketItem>();

        private int? matchCount;

        private bool selected = false;

        private bool display = false;

        private bool effect = false;

        /// <summary>
        /// Starts at zero, not null.
        /// </summary>
        private decimal? discountMoney = decimal.Zero;

        /// <summary>
        /// Cache for getMatchKey; stays null until the first call.
        /// </summary>
        private string matchKey;

        public ExpectedMatchingBindType BindType
        {
            set
            {
                bindType = value;
            }
            get { return bindType; }
        }

        public int? Priority
        {
            set
            {
                priority = value;
            }
            get { return priority; }
        }
        public List<ExpectedMatchingRuleItem> Items
        {
            set
            {
                items = value;
            }
            get { return items; }
        }

        public String RuleName
        {
            set
            {
                ruleName = value;
            }
            get { return ruleName; }
        }

        public virtual long? RuleUid
        {
            get
            {
                return ruleUid;
            }
            set
            {
                ruleUid = value;
            }
        }

        public virtual IList<BasketItem> BasketItems
        {
            set
            {
                basketItems = value;
            }
            get
            {
                return basketItems;
            }
        }

        /// <summary>
        /// Changes the basket lines but does not change a match key that has already been cached.
        /// </summary>
        public void addBasketItem(BasketItem basketItem)
        {
            basketItems.Add(basketItem);
        }

        public int? MatchCount
        {
            set
            {
                matchCount = value;
            }
            get
            {
                return matchCount;
            }
        }

        public DiscountModelType DiscountType
        {
            set
            {
                this.discountType = value;
            }
            get
            {
                return discountType;
            }
        }

        public bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                this.selected = value;
            }
        }
        public bool Display
        {
            get
            {
                return display;
            }
            set
            {
                this.display = value;
            }
        }
        public bool Effect
        {
            get
            {
                return effect;
            }
            set
            {
                this.effect = value;
            }
        }

        public decimal? DiscountMoney
        {
            get { return discountMoney; }
            set
            {
                this.discountMoney = value;
            }
        }

		/// <summary>
		/// Shallow copy: the clone shares the items and basket lists and the cached matchKey with
		/// the original, so adding a basket item to either one changes the list both hold.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Appends bind type, discount type and rule uid, then the quantity and product uid of each
		/// product in sorted order, then each child key, all ending in semicolons. Lines for the
		/// same product are summed first, so lines of 1 and 1 give the same key as one line of 2.
		/// Example: rule uid 7 with lines of product 12 at 1.50 and 0.5 ends in ";7;2;12;".
		/// </summary>
		public String getMatchKey()
		{
			if (matchKey != null)
			{
				return matchKey;
			}

			StringBuilder builder = new StringBuilder();

			builder.Append(bindType).Append(";");
			builder.Append(discountType).Append(";");
			// A null rule uid appends nothing, which leaves two adjacent semicolons.
			builder.Append(ruleUid).Append(";");

			//按商品合并数量
			IDictionary<String, decimal?> quantityByProductUid = new Dictionary<String, decimal?>();
			foreach (BasketItem basketItem in basketItems)
			{
				String productUid = basketItem.ProductUid.ToString();
				decimal? value;
				if (!quantityByProductUid.TryGetValue(productUid, out value))
				{
					value = decimal.Zero;
				}
				// A null Quantity makes the product's sum null from then on, and its quantity text
				// becomes empty.
				quantityByProductUid[productUid] = value + basketItem.Quantity;
			}

			//排序
			string[] sortedProductUids = quantityByProductUid.Keys.ToArray();
			// The keys are strings, so they sort as text: "100" comes before "20".
			Array.Sort(sortedProductUids);

            foreach (string productUid in sortedProductUids)
            {
                decimal? quantity = quantityByProductUid[productUid];
				String quantityText = quantity.ToString();
				// Zeros are trimmed only when there is a decimal point, so 1.50 becomes 1.5 and
				// 2.00 becomes 2, while 10 stays 10.
				if (quantityText.Contains("."))
				{
					quantityText = quantityText.TrimEnd('0').TrimEnd('.');
				}
				builder.Append(quantityText).Append(";");

				builder.Append(productUid).Append(";");
			}

			foreach (ExpectedMatchingRuleItem item in items)
			{
				builder.Append(item.getMatchKey()).Append(";");
			}

			// Cached from here on, so later changes to fields, basket lines or child items do not
			// change the returned key.
			matchKey = builder.ToString();
			return matchKey;
		}
    }
}
