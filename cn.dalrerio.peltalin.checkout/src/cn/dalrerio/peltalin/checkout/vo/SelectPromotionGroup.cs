/*
 * Ties an untyped promotion group object to a use count and a list of SelectPromotion choices, and
 * sums usage and money figures across those choices. Every query loops over SelectPromotions and
 * adds up each choice's own answer, so an empty list yields zero. Decimal totals use lifted
 * addition, so a null from any choice makes the whole result null, while the integer pass-product
 * counts can never be null.
 */
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.vo;
using System;
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class SelectPromotionGroup
    {
        /// <summary>
        /// Stored and returned as object; this class never reads its members.
        /// </summary>
        private object promotionGroup;

        private List<SelectPromotion> selectPromotions = new List<SelectPromotion>();

        /// <summary>
        /// Zero unless the two-argument constructor or addUseCount sets it; it is kept apart from
        /// the per-choice use figures and never derived from them.
        /// </summary>
        private int useCount;

        public SelectPromotionGroup(object promotionGroup)
        {
            this.promotionGroup = promotionGroup;
        }

        public SelectPromotionGroup(object promotionGroup, int useCount)
        {
            this.promotionGroup = promotionGroup;
            this.useCount = useCount;
        }

        public virtual object PromotionGroup
        {
            get { return promotionGroup; }
            set { promotionGroup = value; }
        }


        public virtual int UseCount
        {
            get { return useCount; }
            set { useCount = value; }
        }


        public virtual List<SelectPromotion> SelectPromotions
        {
            get { return selectPromotions; }
            set { selectPromotions = value; }
        }


        public virtual void addSelectPromotion(SelectPromotion tgSelectPromotion)
        {
            selectPromotions.Add(tgSelectPromotion);
        }

        /// <summary>
        /// Adds to the running count rather than replacing it, so a negative argument lowers it.
        /// </summary>
        public virtual void addUseCount(int useCount)
        {
            this.useCount += useCount;
        }

        /// <summary>
        /// Quantity of one basket item used across all choices, each choice reporting its own
        /// share.
        /// </summary>
        public virtual Nullable<decimal> getUseQuantity(BasketItem basketItem)
        {
            Nullable<decimal> useQuantity = new Nullable<decimal>(decimal.Zero);
            foreach (SelectPromotion selectPromotion in selectPromotions)
            {
                useQuantity += selectPromotion.getUseQuantity(basketItem);
            }

            return useQuantity;
        }

        /// <summary>
        /// Money drawn from one shopping card across all choices; getTotalUseMoneyInShoppingCard
        /// below sums each choice's overall card money instead.
        /// </summary>
        public virtual Nullable<decimal> getUseMoneyInShoppingCard(ShoppingCard shoppingCard)
        {
            Nullable<decimal> useMoney = new Nullable<decimal>(decimal.Zero);
            foreach (SelectPromotion selectPromotion in selectPromotions)
            {
                useMoney += selectPromotion.getUseMoneyInShoppingCard(shoppingCard);
            }

            return useMoney;
        }

        /// <summary>
        /// Integer sum starting at 0, so unlike the decimal totals it cannot become null.
        /// </summary>
        public virtual int getUseTimesInPassProduct(PassProduct passProduct)
        {
            int useTimes = 0;
            foreach (SelectPromotion selectPromotion in selectPromotions)
            {
                useTimes += selectPromotion.getUseTimesInPassProduct(passProduct);
            }

            return useTimes;
        }

        /// <summary>
        /// Group-wide quantity as each choice reports it over all of its items; this is separate
        /// from UseCount.
        /// </summary>
        public virtual Nullable<decimal> getTotalUseQuantity()
        {
            Nullable<decimal> useQuantity = new Nullable<decimal>(decimal.Zero);
            foreach (SelectPromotion selectPromotion in selectPromotions)
            {
                useQuantity += selectPromotion.getTotalUseQuantity();
            }

            return useQuantity;
        }

        public virtual Nullable<decimal> getTotalUseMoneyInShoppingCard()
        {
            Nullable<decimal> total = new Nullable<decimal>(decimal.Zero);
            foreach (SelectPromotion selectPromotion in selectPromotions)
            {
                total += selectPromotion.getTotalUseMoneyInShoppingCard();
            }

            return total;
        }

        public virtual int getTotalUseTimesInPassProduct()
        {
            int total = 0;
            foreach (SelectPromotion selectPromotion in selectPromotions)
            {
                total += selectPromotion.getTotalUseTimesInPassProduct();
            }

            return total;
        }

        /// <summary>
        /// The original, discounted, discount and credential totals below each add one per-choice
        /// figure; none is computed from the others here, so original minus discount is not checked
        /// against the discounted total.
        /// </summary>
        public virtual Nullable<decimal> getTotalOriginalSellMoney()
        {
            Nullable<decimal> total = new Nullable<decimal>(decimal.Zero);
            foreach (SelectPromotion selectPromotion in selectPromotions)
            {
                total += selectPromotion.getTotalOriginalSellMoney();
            }

            return total;
        }

        public virtual Nullable<decimal> getTotalDiscountedSellMoney()
        {
            Nullable<decimal> total = new Nullable<decimal>(decimal.Zero);
            foreach (SelectPromotion selectPromotion in selectPromotions)
            {
                total += selectPromotion.getTotalDiscountedSellMoney();
            }

            return total;
        }

        public virtual Nullable<decimal> getTotalDiscountMoney()
        {
            Nullable<decimal> total = new Nullable<decimal>(decimal.Zero);
            foreach (SelectPromotion selectPromotion in selectPromotions)
            {
                total += selectPromotion.getTotalDiscountMoney();
            }

            return total;
        }

        public virtual Nullable<decimal> getTotalCredentialMoney()
        {
            Nullable<decimal> total = new Nullable<decimal>(decimal.Zero);
            foreach (SelectPromotion selectPromotion in selectPromotions)
            {
                total += selectPromotion.getTotalCredentialMoney();
            }

            return total;
        }
    }
}
