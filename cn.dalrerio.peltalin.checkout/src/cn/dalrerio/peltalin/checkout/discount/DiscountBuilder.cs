/*
 * Turns the discounted basket items of one DiscountResult into BasketItemDiscountGroup records.
 * For each item, getDiscountCompositeGroup picks the one composite group that governs it, and
 * getGroupKey turns that group and the item into a string key. Items with the same key share one
 * DiscountGroup, whose quantity grows as new composite groups or ungrouped items join it. Each
 * item then gets its own BasketItemDiscount inside that group. The private DiscountGroup pairs the
 * output record with the composite groups already counted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount
{
    public class DiscountBuilder
    {
        private DiscountResult discountResult;

        public DiscountBuilder(DiscountResult discountResult)
        {
            this.discountResult = discountResult;
        }

 
        /// <summary>
        /// 构造出优惠组.
        /// </summary>
        public virtual IList<BasketItemDiscountGroup> BasketItemDiscountGroupsAfterDiscountApplied
        {
            get
            {
                // Rebuilt from scratch on every property read, so two reads give separate lists
                // and separate group objects.
                SortData<string, DiscountGroup> discountGroups = new SortData<string, DiscountGroup>();

                foreach (BasketItem basketItem in discountResult.DiscountBasketItems)
                {
                    buildDiscountComposite(discountGroups, basketItem);
                }

                IList<BasketItemDiscountGroup> basketItemDiscountGroups = new List<BasketItemDiscountGroup>();
                foreach (DiscountGroup discountGroup in discountGroups.getDatas())
                {
                    BasketItemDiscountGroup itemDiscountGroup = discountGroup.BasketItemDiscountGroup;
                    basketItemDiscountGroups.Add(itemDiscountGroup);
                }
                return basketItemDiscountGroups;
            }

        }

        /**
         * 构建优惠信息.
         */
        private void buildDiscountComposite(SortData<string, DiscountGroup> discountGroups, BasketItem basketItem)
        {
            BasketItemDiscountGroup discountGroup = initDiscountGroup(discountGroups, basketItem);
            initBasketItemDiscount(discountGroup, basketItem);
        }

        private BasketItemDiscount initBasketItemDiscount(BasketItemDiscountGroup discountGroup,
                        BasketItem basketItem)
        {
            // The uid comes from the rule configuration stored on the output group; items with no
            // governing promotion get a null uid.
            Nullable<long> promotionRuleUid = (discountGroup.PromotionRule == null) ? null : (Nullable<long>)discountGroup.PromotionRule.PromotionRule.Uid;
            BasketItemDiscount basketItemDiscount = new BasketItemDiscount(
                    discountResult, basketItem.ProductUid);
            basketItemDiscount.BasketItemSellPrice = basketItem.SellPrice;
            basketItemDiscount.PromotionRuleUid = promotionRuleUid;
            basketItemDiscount.groupBy(promotionRuleUid);
            discountGroup.addBasketItemDiscount(basketItemDiscount);

            IList<BasketItem> basketItems = basketItemDiscount.BasketItems;
            // The Contains test keeps the same item from being counted twice; quantity starts from
            // the item's own quantity when none is set and accumulates otherwise.
            if (!basketItems.Contains(basketItem))
            {
                basketItems.Add(basketItem);
                basketItemDiscount.Quantity = (basketItemDiscount.Quantity == null) ? basketItem.Quantity : basketItemDiscount.Quantity + basketItem.Quantity;
            }
            return basketItemDiscount;
        }

        private BasketItemDiscountGroup initDiscountGroup(SortData<string, DiscountGroup> discountGroups,
                        BasketItem basketItem)
        {
            // The governing group is null when no composite qualifies, and getGroupKey and the
            // quantity logic both branch on that.
            DiscountCompositeGroup group = getDiscountCompositeGroup(basketItem.DiscountComposites);
            string key = getGroupKey(group, basketItem);

            DiscountGroup discountGroup = discountGroups.getData(key);
            if (discountGroup == null)
            {
                discountGroup = new DiscountGroup(key);
                discountGroups.addData(key, discountGroup);
                // Only the first item under a key sets the result, the rule configuration and the
                // starting quantity, which is the promotion's UseCount when grouped and otherwise
                // the item's quantity.
                BasketItemDiscountGroup vo = discountGroup.BasketItemDiscountGroup;
                vo.DiscountResult = discountResult;
                vo.PromotionRule = group == null ? null : group.DiscountModel.PromotionRuleConfiguration;
                vo.Quantity = group == null ? basketItem.Quantity : group.UseCount;

                // The group is remembered, null included, so a later item of the same promotion
                // does not add its UseCount again.
                discountGroup.DiscountCompositeGroups.Add(group);
            }
            else
            {
                // Quantity is added only the first time a given composite group joins this key,
                // while lines with no group always add their own quantity.
                // Several lines under one promotion therefore count its UseCount once.
                if (group == null || !discountGroup.DiscountCompositeGroups.Contains(group))
                {
                    BasketItemDiscountGroup itemDiscountGroup = discountGroup.BasketItemDiscountGroup;
                    itemDiscountGroup.Quantity = itemDiscountGroup.Quantity + (group == null ? basketItem.Quantity : group.UseCount);
                    discountGroup.DiscountCompositeGroups.Add(group);
                }
            }

            return discountGroup.BasketItemDiscountGroup;
        }

        /// <summary>
        /// 获取组信息.
        /// </summary>
        private string getGroupKey(DiscountCompositeGroup group, BasketItem basketItem)
        {
            // Unpromoted items get "0_" plus the item match key and batch, so they split by
            // product and batch. Most promotions get "1_" plus the model key only, so every item
            // of one combo or gift promotion shares one group.
            if (group == null)
            {
                return "0_" + basketItem.getMatchKey() + basketItem.BatchUid;
            }
            // Product discount and gradient discount also append the item's match key and batch,
            // so each product and batch gets its own group; one product discount over two batches
            // yields two keys.
            if (group.DiscountModel.DiscountModelType == DiscountModelType.PROMOTION_PRODUCT_DISCOUNT)
            {
                return "1_" + group.DiscountModel.getModelKey() + basketItem.getMatchKey() + basketItem.BatchUid;
            }
            else if (group.DiscountModel.DiscountModelType == DiscountModelType.PROMOTION_GRADIENT_DISCOUNT)
            {
                return "1_" + group.DiscountModel.getModelKey() + basketItem.getMatchKey() + basketItem.BatchUid;
            }
            else
            {
                return "1_" + group.DiscountModel.getModelKey();
            }
        }

        /// <summary>
        /// 按照折扣优先级获取计算最高优先级的折扣.
        /// 如果明细商品存在报表和促销优惠则使用促销.
        /// >如果明细商品存在报表优惠或者不存在任何优惠则返回空.
        /// </summary>
        public static DiscountCompositeGroup getDiscountCompositeGroup(IList<DiscountComposite> discountComposites)
        {
            // 判断是否存在会员优惠.
            foreach (DiscountComposite compositeAll in discountComposites)
            {
                // Priority one is the first composite whose rule configuration has the
                // customer-pass-product flag open, checked before any promotion-rule test.
                DiscountCompositeGroup discountCompositeGroup = compositeAll.DiscountCompositeGroup;
                if (discountCompositeGroup.DiscountModel.PromotionRuleConfiguration.isOpenCustomerPassProduct())
                {
                    return discountCompositeGroup;
                }
            }

            // 判断是否存在组合促销.
            foreach (DiscountComposite compositeAll in discountComposites)
            {

                // Priority two is the first combo promotion; like the first pass, it does not
                // require an open promotion rule.
                DiscountCompositeGroup discountCompositeGroup = compositeAll.DiscountCompositeGroup;
                if (discountCompositeGroup.DiscountModel.isMatch(new DiscountModel(DiscountModelType.PROMOTION_COMBO)))
                {
                    return discountCompositeGroup;
                }
            }

            DiscountCompositeGroup discountCompositeGroupCashBack = null;
            //找出最高优惠.
            foreach (DiscountComposite composite in discountComposites)
            {
                // Priority three is the first group with an open promotion rule that is not cash
                // back. Each cash-back group overwrites the last, so the final one in list order
                // is the fallback.
                DiscountCompositeGroup discountCompositeGroup = composite.DiscountCompositeGroup;
                DiscountModel discountModel = discountCompositeGroup.DiscountModel;
                if (!discountModel.PromotionRuleConfiguration.isOpenPromotionRule())
                {
                    //该优惠没有优惠规则,则跳过.
                    continue;
                }
                if (discountModel.isMatch(new DiscountModel(DiscountModelType.PROMOTION_CASH_BACK)))
                {
                    //优惠赠券最后优化.
                    discountCompositeGroupCashBack = discountCompositeGroup;
                    continue;
                }
                return discountCompositeGroup;
            }

            if (discountCompositeGroupCashBack != null)
            {
                return discountCompositeGroupCashBack;
            }
            // An empty list, or composites that fail every test, give null, which getGroupKey
            // turns into a "0_" key.
            return null;
        }

        /// <summary>
        /// 优惠组模型.
        /// </summary>
        class DiscountGroup
        {
            /// <summary>
            /// Each per-key bucket holds the output record it builds and the composite groups whose
            /// quantity has already been counted into it.
            /// </summary>
            private string groupKey;
            private BasketItemDiscountGroup basketItemDiscountGroup = new BasketItemDiscountGroup();

            private List<DiscountCompositeGroup> discountCompositeGroups = new List<DiscountCompositeGroup>();

            public DiscountGroup(string groupKey)
            {
                this.groupKey = groupKey;
            }


            public string GroupKey
            {
                get
                {
                    return groupKey;
                }
                set
                {
                    groupKey = value;
                }
            }


            public BasketItemDiscountGroup BasketItemDiscountGroup
            {
                get
                {
                    return basketItemDiscountGroup;
                }
                set
                {
                    basketItemDiscountGroup = value;
                }
            }


            public List<DiscountCompositeGroup> DiscountCompositeGroups
            {
                get
                {
                    return discountCompositeGroups;
                }
                set
                {
                    discountCompositeGroups = value;
                }
            }


            public void addDiscountCompositeGroup(DiscountCompositeGroup discountCompositeGroup)
            {
                discountCompositeGroups.Add(discountCompositeGroup);
            }


        }



    }



}
