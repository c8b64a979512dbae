/*
 * Holds the BasketItemDiscount entries under one promotion rule and sums their money figures, each
 * total adding the per-entry value starting from zero. getBasketItemDiscounts turns the held list
 * into a merged or split form through BasketItemDiscountUtil, sorts it with the nested comparator,
 * and caches it for that merge type. The util calls and the comparator read discountResult, so it
 * has to be set before that method is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.discount;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.vo;
using PosCheckout.cn.dalrerio.peltalin.checkout.util;
using PosCheckout.cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.vo
{
	public class BasketItemDiscountGroup
	{
        /// <summary>
        /// Entries of this group; getBasketItemDiscounts replaces this list with its merged or
        /// split form.
        /// </summary>
        private IList<BasketItemDiscount> basketItemDiscounts = new List<BasketItemDiscount>();
        /// <summary>
        /// Holds at most one merge type at a time, because a cache miss clears it before storing;
        /// the stored value is the same list object as basketItemDiscounts.
        /// </summary>
        private IDictionary<BasketItemDiscountMergeType, IList<BasketItemDiscount>> basketItemDiscountMerge = new Dictionary<BasketItemDiscountMergeType, IList<BasketItemDiscount>>();
        private PromotionRuleConfiguration promotionRule;
        private Nullable<decimal> quantity;
        private DiscountResult discountResult;


        public virtual IList<BasketItemDiscount> BasketItemDiscounts
        {
            get { return basketItemDiscounts; }
            set { basketItemDiscounts = value; }
        }


        public virtual PromotionRuleConfiguration PromotionRule
        {
            get { return promotionRule; }
            set { promotionRule = value; }
        }


        public virtual Nullable<decimal> Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }


        public virtual DiscountResult DiscountResult
        {
            get { return discountResult; }
            set { discountResult = value; }
        }


        /// <summary>
        /// Lifted addition: if any entry returns null, this total and the three below become null;
        /// an empty group gives zero.
        /// </summary>
        public virtual Nullable<decimal> getTotalOriginalMoney(Nullable<DiscountMode> discountMode)
        {
            Nullable<decimal> money = new Nullable<decimal>(decimal.Zero);
            foreach (BasketItemDiscount basketItemDiscount in basketItemDiscounts)
            {
                money += basketItemDiscount.getTotalOriginalMoney(discountMode);
            }

            return money;
        }

        public virtual Nullable<decimal> getTotalMoney(Nullable<DiscountMode> discountMode)
        {
            Nullable<decimal> money = new Nullable<decimal>(decimal.Zero);
            foreach (BasketItemDiscount basketItemDiscount in basketItemDiscounts)
            {
                money += basketItemDiscount.getTotalMoney(discountMode);
            }

            return money;
        }

        public virtual Nullable<decimal> getTotalSellMoney()
        {
            Nullable<decimal> money = new Nullable<decimal>(decimal.Zero);
            foreach (BasketItemDiscount basketItemDiscount in basketItemDiscounts)
            {
                money += basketItemDiscount.getTotalSellMoney();
            }

            return money;
        }

        public virtual Nullable<decimal> getTotalSellMoneyAfterDiscount()
        {
            Nullable<decimal> money = new Nullable<decimal>(decimal.Zero);
            foreach (BasketItemDiscount basketItemDiscount in basketItemDiscounts)
            {
                money += basketItemDiscount.getTotalSellMoneyAfterDiscount();
            }

            return money;
        }

        /// <summary>
        /// Adds to the current list, which is also the cached list when one is stored, so the
        /// cached view then holds the new entry without being merged again or re-sorted.
        /// </summary>
        public virtual void addBasketItemDiscount(BasketItemDiscount basketItemDiscount)
        {
            basketItemDiscounts.Add(basketItemDiscount);
        }

        public virtual IList<BasketItemDiscount> getBasketItemDiscounts(BasketItemDiscountMergeType basketItemDiscountMergeType)
        {
            IList<BasketItemDiscount> cachedBasketItemDiscounts;
            if (basketItemDiscountMerge.TryGetValue(basketItemDiscountMergeType, out cachedBasketItemDiscounts))
            {
                return cachedBasketItemDiscounts;
            }
            // Either a different type was cached or nothing was; the old view is dropped because
            // the list is about to be transformed.
            basketItemDiscountMerge.Clear();

            // Any type other than MERGE takes the split path. The sort after this branch casts the
            // util result to List<BasketItemDiscount>, so any other IList there throws
            // InvalidCastException.
            if (basketItemDiscountMergeType == BasketItemDiscountMergeType.MERGE)
            {
                this.basketItemDiscounts = BasketItemDiscountUtil.mergeBasketItemDiscounts(discountResult, this.basketItemDiscounts);
            }
            else
            {
                this.basketItemDiscounts = BasketItemDiscountUtil.splitBasketItemDiscounts(discountResult, this.basketItemDiscounts);
            }
            ((List<BasketItemDiscount>)this.basketItemDiscounts).Sort(new BasketItemDiscountComparator(discountResult));

            // The sorted list is both cached and kept as the group's list; asking again for the
            // same type returns it without merging or splitting again.
            basketItemDiscountMerge[basketItemDiscountMergeType] = this.basketItemDiscounts;

            return this.basketItemDiscounts;
        }

        /// <summary>
        /// Orders entries by the index of the first item's PROMOTION_COMBO composite inside its
        /// composite group, then by the 1-based position of that item in
        /// discountResult.DiscountBasketItems. Example: equal combo indexes and basket positions 3
        /// and 1 put the right-hand entry first.
        /// </summary>
        private class BasketItemDiscountComparator : IComparer<BasketItemDiscount>
        {
            private DiscountResult discountResult;

            public BasketItemDiscountComparator(DiscountResult discountResult)
            {
                this.discountResult = discountResult;
            }


            public virtual int Compare(BasketItemDiscount l, BasketItemDiscount r)
            {
                int compare = getPromotionComboPosition(l) - getPromotionComboPosition(r);
                if (compare == 0)
                {
                    compare = getBasketPosition(l) - getBasketPosition(r);
                }

                return compare;
            }

            /// <summary>
            /// Matches the first basket item with ==; an item not found gets 0 and sorts before
            /// every found item. An entry with no items throws.
            /// </summary>
            private int getBasketPosition(BasketItemDiscount basketItemDiscount)
            {
                BasketItem basketItem = basketItemDiscount.BasketItems[0];
                for (int i = 0; i < discountResult.DiscountBasketItems.Count; i++)
                {
                    if (discountResult.DiscountBasketItems[i] == basketItem)
                    {
                        return ++i;
                    }
                }

                return 0;
            }

            /// <summary>
            /// Uses the first composite whose model is PROMOTION_COMBO; entries without one get 0,
            /// the same as a combo's first composite.
            /// </summary>
            private int getPromotionComboPosition(BasketItemDiscount basketItemDiscount)
            {
                foreach (DiscountComposite discountComposite in basketItemDiscount.BasketItems[0].DiscountComposites)
                {
                    DiscountCompositeGroup discountCompositeGroup = discountComposite.DiscountCompositeGroup;
                    if (discountCompositeGroup.DiscountModel.DiscountModelType == DiscountModelType.PROMOTION_COMBO)
                    {
                        return discountCompositeGroup.DiscountComposites.IndexOf(discountComposite);
                    }
                }

                return 0;
            }
        }

	}

}
