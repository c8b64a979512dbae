/*
 * Gathers the basket items of one product that share a discount outcome, and answers money,
 * discount and tax questions about them. Money totals go to BasketItemUtil over the basketItems
 * list, while discount figures walk each item's DiscountComposites. splitByQuantity moves quantity
 * from the end of this list into a new instance, and mergeBasketItem replaces the list with a
 * merged version, so both change what every later total sees. groupBy only writes into the
 * GroupPage that carries the group rule uid and page labels for this entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PosCheckout.cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.discount;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;
using PosCheckout.cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.vo
{
	public class BasketItemDiscount:ICloneable
	{
        /// <summary>
        /// Product these items belong to; copied unchanged into every instance made by
        /// splitByQuantity.
        /// </summary>
        private long productUid;
        /// <summary>
        /// Quantity this entry represents; splitByQuantity subtracts each amount it takes, and a
        /// null value stays null after subtraction.
        /// </summary>
        private Nullable<decimal> quantity;
        private Nullable<decimal> basketItemSellPrice;
        private Nullable<long> promotionRuleUid;

        /// <summary>
        /// Passed to BasketItemUtil when items are split or merged, and handed on to instances
        /// split off from this one.
        /// </summary>
        private DiscountResult discountResult;
        /// <summary>
        /// Items covered by this entry; every total and discount query reads this list, so its
        /// contents change after a split or merge.
        /// </summary>
        private IList<BasketItem> basketItems = new List<BasketItem>();
        private GroupPage groupPage = new GroupPage();

        public BasketItemDiscount(DiscountResult discountResult, long productUid)
        {
            this.productUid = productUid;
            this.discountResult = discountResult;
        }

        public virtual Nullable<long> PromotionRuleUid
        {
            get { return promotionRuleUid; }
            set { promotionRuleUid = value; }
        }


        public virtual Nullable<decimal> BasketItemSellPrice
        {
            get { return basketItemSellPrice; }
            set { basketItemSellPrice = value; }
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


        public virtual long ProductUid
        {
            get { return productUid; }
            set { productUid = value; }
        }


        public virtual IList<BasketItem> BasketItems
        {
            get { return basketItems; }
            set { basketItems = value; }
        }


        public virtual GroupPage GroupPage
        {
            get { return groupPage; }
            set { groupPage = value; }
        }


        /// <summary>
        /// Records the group rule and both page labels on the GroupPage; the one-argument overload
        /// below changes only the rule uid and leaves the page labels as they were.
        /// </summary>
        public virtual void groupBy(Nullable<long> groupPromotionRuleUid, string rulePageInGroup, string itemPageInRule)
        {
            groupPage.GroupPromotionRuleUid = groupPromotionRuleUid;
            groupPage.RulePageInGroup = rulePageInGroup;
            groupPage.ItemPageInRule = itemPageInRule;
        }

        public virtual void groupBy(Nullable<long> groupPromotionRuleUid)
        {
            groupPage.GroupPromotionRuleUid = groupPromotionRuleUid;
        }

        /// <summary>
        /// Flattens every item's raw DiscountComposites in list order, keeping duplicates; unlike
        /// the DiscountComposites property it does not go through groupDiscountComposites.
        /// </summary>
        private IList<DiscountComposite> getDiscountCompositesNotMerge()
        {
            List<DiscountComposite> discountComposites = new List<DiscountComposite>();
            foreach (BasketItem basketItem in basketItems)
            {
                discountComposites.AddRange(basketItem.DiscountComposites);
            }

            return discountComposites;
        }

        /// <summary>
        /// One entry per composite, so a type appears as often as composites carry it; the
        /// DiscountTypes property gives the de-duplicated list.
        /// </summary>
        public virtual IList<DiscountType> getDiscountTypes()
        {
            IList<DiscountType> discountTypes = new List<DiscountType>();
            foreach (DiscountComposite discountComposite in getDiscountCompositesNotMerge())
            {
                discountTypes.Add(discountComposite.DiscountType);
            }

            return discountTypes;
        }

        /// <summary>
        /// Shallow copy: the clone holds the same basketItems list object as this instance, so
        /// adding, splitting or removing items through either one affects both.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        public virtual void addBasketItem(BasketItem basketItem)
        {
            basketItems.Add(basketItem);
        }

        /// <summary>
        /// Sums DiscountMoney of the composites that match accepts for the mode and subject. When a
        /// configuration is given, a composite must also belong to a rule that isMatchPromotionRule
        /// pairs with it; a null configuration skips that filter. With no match the result is zero,
        /// and lifted addition makes it null if any added DiscountMoney is null.
        /// </summary>
        public virtual Nullable<decimal> getDiscountMoney(Nullable<DiscountMode> discountMode, Nullable<SubjectType> subjectType, PromotionRuleConfiguration promotionRuleConfiguration)
        {
            Nullable<decimal> money = new Nullable<decimal>(decimal.Zero);
            foreach (DiscountComposite discountComposite in getDiscountCompositesNotMerge())
            {
                if (discountComposite.match(discountMode, subjectType))
                {
                    if (promotionRuleConfiguration == null || BasketItemDiscountUtil.isMatchPromotionRule(promotionRuleConfiguration, discountComposite.DiscountCompositeGroup.DiscountModel.PromotionRuleConfiguration))
                    {
                        money = money + discountComposite.DiscountMoney;
                    }
                }
            }

            return money;
        }

        /// <summary>
        /// These totals delegate to BasketItemUtil over the current basketItems, so they reflect
        /// any earlier split or merge.
        /// </summary>
        public virtual Nullable<decimal> getTotalOriginalMoney(Nullable<DiscountMode> discountMode)
        {
            return BasketItemUtil.totalOriginalMoney(discountMode, basketItems);
        }

        public virtual Nullable<decimal> getTotalMoney(Nullable<DiscountMode> discountMode)
        {
            return BasketItemUtil.totalMoney(discountMode, basketItems);
        }

        public Nullable<decimal> getTotalMoneyWithTax(Nullable<DiscountMode> discountMode)
        {
            return BasketItemUtil.totalMoneyWithTax(discountMode, basketItems);
        }

        public virtual Nullable<decimal> getTotalTaxMoney(Nullable<DiscountMode> discountMode)
        {
            return BasketItemUtil.totalTaxMoney(discountMode, basketItems);
        }

        public virtual Nullable<decimal> getTotalSellMoneyAfterDiscount()
        {
            return BasketItemUtil.totalSellMoneyAfterDiscount(basketItems);
        }

        public virtual Nullable<decimal> getTotalSellMoney()
        {
            return BasketItemUtil.totalSellMoney(basketItems);
        }

        /// <summary>
        /// Moves up to splitQuantity into a new entry with the same product, rule, sell price,
        /// result and group page, walking the items from last to first.
        /// </summary>
        public virtual BasketItemDiscount splitByQuantity(Nullable<decimal> splitQuantity)
        {
            BasketItemDiscount discount = new BasketItemDiscount(discountResult, productUid);
            discount.PromotionRuleUid = promotionRuleUid;
            discount.BasketItemSellPrice = basketItemSellPrice;
            discount.GroupPage = groupPage;
            discount.Quantity = splitQuantity;

            Nullable<decimal> remainingQuantity = splitQuantity;
            // Each step takes the smaller of the item's quantity and what is still needed.
            // Example: items of quantity 2 and 3, split 4: the last item gives 3 (remaining 1),
            // the first gives 1 (remaining 0), and the loop stops.
            for (int i = basketItems.Count - 1; i >= 0; i--)
            {
                BasketItem basketItem = basketItems[i];
                Nullable<decimal> takeQuantity = basketItem.Quantity;
                if (remainingQuantity.GetValueOrDefault().CompareTo(takeQuantity) < 0)
                {
                    takeQuantity = remainingQuantity;
                }

                // Whatever splitBasketItem returns is removed from this list if present and added
                // to the new entry, and this entry's quantity drops by the amount taken.
                BasketItem splitBasketItem = BasketItemUtil.splitBasketItem(discountResult, basketItem, takeQuantity);
                basketItems.Remove(splitBasketItem);
                discount.basketItems.Add(splitBasketItem);
                quantity = quantity - takeQuantity;
                remainingQuantity = remainingQuantity - takeQuantity;
                // Stops once the request is met; a null, zero or negative request ends the loop
                // after the first item.
                if (remainingQuantity.GetValueOrDefault() <= decimal.Zero)
                {
                    break;
                }
            }

            return discount;
        }
        /// <summary>
        /// Replaces the list field with BasketItemUtil's merged result, so anyone still holding the
        /// old list no longer sees this entry's items.
        /// </summary>
        public virtual void mergeBasketItem()
        {
            basketItems = BasketItemUtil.mergeBasketItems(discountResult, basketItems);
        }

        /// <summary>
        /// Reads the first item only, so it throws on an empty list.
        /// </summary>
        public virtual Nullable<long> getBatchUid()
        {
            return basketItems[0].BatchUid;
        }

        /// <summary>
        /// Built from each item's groupDiscountComposites rather than the raw composites,
        /// concatenated in item order; a new list is made on every read.
        /// </summary>
        public virtual IList<DiscountComposite> DiscountComposites
        {
            get
            {
                List<DiscountComposite> discountComposites = new List<DiscountComposite>();
                foreach (BasketItem basketItem in basketItems)
                {
                    discountComposites.AddRange(basketItem.groupDiscountComposites());
                }

                return discountComposites;
            }
        }

        /// <summary>
        /// Distinct discount types in first-seen order across all items' raw composites; Contains
        /// decides duplicates by the type's equality.
        /// </summary>
        public virtual IList<DiscountType> DiscountTypes
        {
            get
            {
                IList<DiscountType> discountTypes = new List<DiscountType>();
                foreach (BasketItem basketItem in basketItems)
                {
                    foreach (DiscountComposite discountComposite in basketItem.DiscountComposites)
                    {
                        if (!discountTypes.Contains(discountComposite.DiscountType))
                        {
                            discountTypes.Add(discountComposite.DiscountType);
                        }
                    }
                }

                return discountTypes;
            }
        }

        public virtual Nullable<decimal> TotalBasketItemsPriceAfterDiscount
        {
            get
            {
                return getTotalMoneyWithTax(null);
            }
        }

        /// <summary>
        /// After-discount sell money as a percentage of sell money, e.g. 150 of 200 gives 75; a
        /// zero or null total returns 100 instead of dividing by zero.
        /// </summary>
        public virtual Nullable<decimal> Discount
        {
            get
            {
                Nullable<decimal> totalSellMoney = BasketItemUtil.totalSellMoney(basketItems);
                if (totalSellMoney.GetValueOrDefault().CompareTo(decimal.Zero) == 0)
                {
                    return new Nullable<decimal>(100);
                }

                Nullable<decimal> totalSellMoneyAfterDiscount = BasketItemUtil.totalSellMoneyAfterDiscount(basketItems);

                return totalSellMoneyAfterDiscount / totalSellMoney * 100;
            }
        }

        /// <summary>
        /// Finds the item with == among this entry's items and returns its with-tax total; an item
        /// not in the list gives null.
        /// </summary>
        public virtual Nullable<decimal> getSingleBasketItemPriceAfterDiscount(BasketItem tgBasketItem)
        {
            foreach (BasketItem basketItem in basketItems)
            {
                if (basketItem == tgBasketItem)
                {
                    return basketItem.getTotalPriceWithTax(null);
                }
            }

            return null;
        }

        /// <summary>
        /// Additional price with tax for an item in this list, read with a null key; the overload
        /// below passes the given key instead. Both return null when the item is absent.
        /// </summary>
        public virtual Nullable<decimal> getSingleBasketItemAdditionalPriceAfterDiscountWithTax(BasketItem tgBasketItem)
        {
            foreach (BasketItem basketItem in basketItems)
            {
                if (basketItem == tgBasketItem)
                {
                    return basketItem.getTotalAdditionalPriceWithTax(null, null);
                }
            }

            return null;
        }

        public virtual Nullable<decimal> getSingleBasketItemAdditionalPriceAfterDiscountWithTax(BasketItem tgBasketItem, string additionalPriceKey)
        {
            foreach (BasketItem basketItem in basketItems)
            {
                if (basketItem == tgBasketItem)
                {
                    return basketItem.getTotalAdditionalPriceWithTax(null, additionalPriceKey);
                }
            }

            return null;
        }

        /// <summary>
        /// The without-tax figure is the with-tax additional price minus its tax, both read with
        /// null arguments; it is null if either is null or the item is absent.
        /// </summary>
        public virtual Nullable<decimal> getSingleBasketItemAdditionalPriceAfterDiscountWithoutTax(BasketItem tgBasketItem)
        {
            foreach (BasketItem basketItem in basketItems)
            {
                if (basketItem == tgBasketItem)
                {
                    Nullable<decimal> totalAdditionalPriceWithTax = basketItem.getTotalAdditionalPriceWithTax(null, null);
                    Nullable<decimal> totalAdditionalTaxPrice = basketItem.getTotalAdditionalTaxPrice(null, null);
                    return totalAdditionalPriceWithTax - totalAdditionalTaxPrice;
                }
            }

            return null;
        }

        /// <summary>
        /// The first composite whose rule has an open customer pass product supplies the uid; later
        /// composites are not checked, and if none has one the result is null.
        /// </summary>
        public virtual Nullable<long> AppliedCustomerPassProductUid
        {
            get
            {
                foreach (DiscountComposite discountComposite in getDiscountCompositesNotMerge())
                {
                    PromotionRuleConfiguration promotionRuleConfiguration = discountComposite.DiscountCompositeGroup.DiscountModel.PromotionRuleConfiguration;
                    if (promotionRuleConfiguration.isOpenCustomerPassProduct())
                    {
                        return new Nullable<long>(promotionRuleConfiguration.CustomerPassProduct.Uid);
                    }
                }

                return null;
            }
        }

    }

}
