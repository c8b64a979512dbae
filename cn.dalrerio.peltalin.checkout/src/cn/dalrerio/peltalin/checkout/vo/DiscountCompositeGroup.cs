/*
 * Groups the discount composites produced for one discount model. It also holds the models that
 * discount can stack with, a use counter and the rule items the discount expects. Callers fill it
 * through the add methods: addExpectedRuleItem merges entries by rule item, while the other add
 * methods append to a list or add to the count. The three total getters then walk the composite
 * list. Discount and credential amounts are summed per composite, but after-discount sell money is
 * summed once per distinct basket item.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.util;

namespace cn.dalrerio.peltalin.checkout.vo
{
    [Serializable]
    public class DiscountCompositeGroup : ICloneable
    {
        /** 优惠模型 */

        private DiscountModel discountModel;

        /** 多市级的split相关组成关系 */

        private IList<DiscountComposite> discountComposites = new List<DiscountComposite>();
        /**
         * <DiscountModel>可以和当前对象实现优惠叠加的对象集合
         */
        private IList<DiscountModel> combinedDiscountModels = new List<DiscountModel>();

        /** 使用数量 */

        private int useCount = 0;

        //规则需要的商品列表
        private IList<ExpectedMatchedRuleItem> expectedRuleItems = new List<ExpectedMatchedRuleItem>();




        /// <summary>
        /// Only the model is set here; the lists start empty and the count at zero, so a fresh
        /// group returns 0 from every total getter.
        /// </summary>
        public DiscountCompositeGroup(DiscountModel discountModel)
        {
            this.discountModel = discountModel;
        }

        public virtual IList<DiscountComposite> DiscountComposites
        {
            get
            {
                return discountComposites;
            }
            set
            {
                this.discountComposites = value;
            }

        }

        public virtual int UseCount
        {
            get
            {
                return useCount;
            }
            set
            {
                this.useCount = value;
            }

        }

        public virtual IList<ExpectedMatchedRuleItem> ExpectedRuleItems
        {
            get
            {
                return expectedRuleItems;
            }
            set
            {
                this.expectedRuleItems = value;
            }

        }

        public virtual DiscountModel DiscountModel
        {
            get
            {
                return discountModel;
            }
            set
            {
                this.discountModel = value;
            }
        }

        public virtual IList<DiscountModel> CombinedDiscountModels
        {
            get
            {
                return combinedDiscountModels;
            }
            set
            {
                this.combinedDiscountModels = value;
            }

        }

        /// <summary>
        /// Merges by the ExpectedRuleItem reference, compared with ==. On a match, the incoming
        /// ExpectedCount is added onto the stored entry and the incoming object is not kept;
        /// otherwise the incoming object itself is stored. Example: stored count 2, incoming count
        /// 3 for the same rule → stored count 5, list length unchanged.
        /// </summary>
        public virtual void addExpectedRuleItem(ExpectedMatchedRuleItem tgExpectedRuleItem)
        {
            //已经存在相同的SelectPromotionRuleCondition，只需要叠加
            bool exist = false;
            foreach (ExpectedMatchedRuleItem item in expectedRuleItems)
            {
                //规则必须是用一个对象
                if (item.ExpectedRuleItem == tgExpectedRuleItem.ExpectedRuleItem)
                {
                    item.ExpectedCount = item.ExpectedCount + tgExpectedRuleItem.ExpectedCount;
                    exist = true;
                    break;
                }
            }
            //不存在，直接添加进去
            if (!exist)
            {
                expectedRuleItems.Add(tgExpectedRuleItem);
            }
        }

        public virtual void addCombinedDiscountModel(DiscountModel combinedDiscountModel)
        {
            combinedDiscountModels.Add(combinedDiscountModel);
        }

        /// <summary>
        /// Adds to the running count rather than replacing it; the UseCount setter is the way to
        /// overwrite it.
        /// </summary>
        public virtual void addUseCount(int useCount)
        {
            this.useCount += useCount;
        }

        public virtual void addDiscountComposite(DiscountComposite discountComposite)
        {
            discountComposites.Add(discountComposite);
        }

        /**
         * 获取总的优惠金额
         * 
         * @return
         */

        public virtual Decimal? getTotalDiscountMoney()
        {
            // Starts at zero, so an empty list gives 0. A null DiscountMoney on any composite
            // makes the lifted sum null for the rest of the loop.
            Decimal? discountMoney = Decimal.Zero;
            foreach (DiscountComposite discountComposite in discountComposites)
            {
                discountMoney = discountMoney + discountComposite.DiscountMoney;
            }
            return discountMoney;
        }

        public virtual Decimal? getTotalCredentialMoney()
        {
            Decimal? totalCredentialMoney = Decimal.Zero;
            foreach (DiscountComposite discountComposite in discountComposites)
            {
                totalCredentialMoney = totalCredentialMoney + discountComposite.CredentialMoney;
            }
            return totalCredentialMoney;
        }

        public virtual Decimal? getTotalSellMoneyAfterDiscount()
        {
            Decimal? totalsellMoney = Decimal.Zero;
            // Several composites can point at one basket item; without this list, that item's
            // after-discount money would be added once per composite. Contains compares with
            // Equals. Example: composites over items A, A, B add A and B once each.
            List<BasketItem> basketItems = new List<BasketItem>();
            foreach (DiscountComposite discountComposite in discountComposites)
            {
                BasketItem basketItem = discountComposite.BasketItem;
                //同一个商品只加一次
                if (!basketItems.Contains(basketItem))
                {
                    //取得优惠后的总价
                    totalsellMoney = totalsellMoney + basketItem.getSellMoneyAfterDiscount();
                    basketItems.Add(basketItem);
                }
            }
            return totalsellMoney;
        }

        public object Clone()
        {
            // MemberwiseClone copies field references, so the clone shares the same composite,
            // combined-model and expected-item lists and the same DiscountModel with the original.
            // Adding to one group's list shows in the other; only UseCount is copied by value.
            return MemberwiseClone();
        }
    }
}
