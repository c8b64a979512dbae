/*
 * Decides which basket items may still take a further discount, given the discounts already
 * attached to them and the user's promotion stacking rules. The constructor loads those stacking
 * rules once. basketItems holds the basket whose existing discount groups enableSuperPromotion
 * inspects, and initBasketItems can replace it. basketItemsEnjoyDiscountModel first builds a
 * SuperCouponConfig for the target group, then keeps each item that enjoyDiscountModel accepts
 * against every discount composite already on it. basketItemsEnjoyExceptDiscountModel does the
 * same for a list of models, using enjoyExceptDiscountModel. The super promotion switch is read
 * per user from DiscountSwitch each time it is checked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.util;



namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion
{
    public class PromotionStackableRuleFilter
    {
        //叠加设置

        private DiscountContext context;
        private IList<BasketItem> basketItems;
        /// <summary>
        /// Stacking rules for the context's user, loaded once in the constructor. Each rule lists
        /// promotion rule uids.
        /// </summary>
        private List<PromotionStackableRule> rules;

        public PromotionStackableRuleFilter(DiscountContext context, IList<BasketItem> basketItems)
        {

            this.context = context;
            this.basketItems = basketItems;



            this.rules = DataProviderManager.DataProvider.getPromotionStackableRules(this.context.UserId);
        }

        /// <summary>
        /// Replaces the basket that enableSuperPromotion reads, without reloading the stacking
        /// rules.
        /// </summary>
        public void initBasketItems(IList<BasketItem> basketItems)
        {

            this.basketItems = basketItems;
        }

        public Boolean isOpenSuperPromotion()
        {
            return DiscountSwitch.openSuperPromotion(this.context.UserId);
        }

        /// <summary>
        /// Builds and returns a new list, leaving the input list unchanged.
        /// </summary>
        public IList<BasketItem> basketItemsEnjoyExceptDiscountModel(IList<BasketItem> tgBasketItems, IList<DiscountModel> tgDiscountModels)
        {

            //获取适用的商品项目
            IList<BasketItem> rtBasketItems = new List<BasketItem>();

            foreach(BasketItem tgBasketItem in tgBasketItems)
            {

                if( enjoyExceptDiscountModel(tgBasketItem, tgDiscountModels))
                {

                    rtBasketItems.Add(tgBasketItem);

                }
            }

            return rtBasketItems;
        }

        public IList<BasketItem> basketItemsEnjoyDiscountModel(IList<BasketItem> tgBasketItems, DiscountCompositeGroup tgDiscountCompositeGroup)
        {

            SuperCouponConfig superCouponConfig = this.enableSuperPromotion(tgDiscountCompositeGroup);

            IList<BasketItem> rtBasketItems = new List<BasketItem>();


            PromotionRuleConfiguration tgPromotionRuleConfiguration = tgDiscountCompositeGroup.DiscountModel.PromotionRuleConfiguration;

            // superCouponConfig is null unless the switch is on and the target opens a promotion
            // coupon, so those two checks must stay ahead of its use. When the basket already
            // holds coupon promotions that no stacking rule allows together with the target, no
            // item qualifies.
            if (this.isOpenSuperPromotion() && tgPromotionRuleConfiguration.isOpenPromotionCoupon() && !superCouponConfig.EnableSuperCoupon && superCouponConfig.HasEffectCoupon)
            {

                return rtBasketItems;
            }

            foreach (BasketItem tgBasketItem in tgBasketItems)
            {
                if (this.enjoyDiscountModel(tgBasketItem, tgDiscountCompositeGroup, superCouponConfig))
                {
                    rtBasketItems.Add(tgBasketItem);

                }
            }

            return rtBasketItems;
        }

        /// <summary>
        /// An item with no discount composites yet is accepted once its type allows the target
        /// model type. Otherwise every existing composite must pass all three checks below.
        /// </summary>
        private Boolean enjoyDiscountModel(BasketItem tgBasketItem, DiscountCompositeGroup tgDiscountCompositeGroup, SuperCouponConfig superCouponConfig)
        {
            DiscountModel tgDiscountModel = tgDiscountCompositeGroup.DiscountModel;

            //是否不参与打折
            if (!DiscountModelTypeUtil.enjoyDiscount(tgBasketItem, tgDiscountModel.DiscountModelType))
            {
                return false;
            }

            PromotionRuleConfiguration tgPromotionRuleConfiguration = tgDiscountModel.PromotionRuleConfiguration;
            foreach (DiscountComposite discountComposite in tgBasketItem.DiscountComposites)
            {

                // The first check rejects the item when the same promotion rule is already applied
                // to it through a matching model.
                DiscountCompositeGroup curDiscountCompositeGroup = discountComposite.DiscountCompositeGroup;
                DiscountModel curDiscountModel = curDiscountCompositeGroup.DiscountModel;
                PromotionRuleConfiguration curPromotionRuleConfiguration = curDiscountModel.PromotionRuleConfiguration;

                //相同参与匹配数比较 和 相同模型比较 计算存在相同促销的情况

                if (curDiscountModel.isMatch(tgDiscountModel) &&
                curPromotionRuleConfiguration.PromotionRule.Uid == tgPromotionRuleConfiguration.PromotionRule.Uid)
                {
                    return false;
                }


                //参与超级优惠比较规则
                if (!this.isMatchDiscountModel(tgDiscountCompositeGroup, curDiscountCompositeGroup))
                {
                    return false;
                }

                // As in basketItemsEnjoyDiscountModel, the switch check and the target coupon
                // check guard the dereference of superCouponConfig, which is null otherwise. Two
                // coupon-opening promotions may only share an item when a stacking rule covers
                // them.
                if (isOpenSuperPromotion() && curPromotionRuleConfiguration.isOpenPromotionCoupon() && tgPromotionRuleConfiguration.isOpenPromotionCoupon() && !superCouponConfig.EnableSuperCoupon)
                {
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// The match is accepted in either direction: the target's combined models include the
        /// existing model, or the existing group's combined models include the target's model.
        /// </summary>
        private Boolean isMatchDiscountModel(DiscountCompositeGroup tgDiscountCompositeGroup, DiscountCompositeGroup discountCompositeGroup)
        {

            if (BasketItemUtil.isMatchDiscountModel(tgDiscountCompositeGroup.CombinedDiscountModels, discountCompositeGroup.DiscountModel))
            {
                return true;
            }

            else if (BasketItemUtil.isMatchDiscountModel(discountCompositeGroup.CombinedDiscountModels, tgDiscountCompositeGroup.DiscountModel))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null when the switch is off or the target opens no promotion coupon. Otherwise
        /// it gathers the promotion rule uids of every coupon-opening group already in the basket.
        /// If there are none, the result is enabled with no effective coupon.
        /// </summary>
        private SuperCouponConfig enableSuperPromotion(DiscountCompositeGroup tgDiscountCompositeGroup)
        {

            if (!this.isOpenSuperPromotion())
            {
                return null;
            }

            PromotionRuleConfiguration tgPromotionRuleConfiguration = tgDiscountCompositeGroup.DiscountModel.PromotionRuleConfiguration;

            if (!tgPromotionRuleConfiguration.isOpenPromotionCoupon())
            {
                return null;
            }

            List<DiscountCompositeGroup> discountCompositeGroups = BasketItemUtil.getDiscountCompositeGroups(this.basketItems);
            List<long> tgPromotionRuleUids = discountCompositeGroups.Where(i => i.DiscountModel.PromotionRuleConfiguration.isOpenPromotionCoupon()).Select(i => i.DiscountModel.PromotionRuleConfiguration.PromotionRule.Uid).ToList();

            if (tgPromotionRuleUids.Count <= 0)
            {

                return new SuperCouponConfig(true, false);
            }

            // The target's own uid joins the list, and a stacking rule survives only if it
            // contains every uid. Example: basket uid 5, target uid 9, rules {5, 9, 12} and {5,
            // 7}. The second rule is removed at uid 9 and one rule remains, so the result is
            // enabled with an effective coupon.
            tgPromotionRuleUids.Add(tgPromotionRuleConfiguration.PromotionRule.Uid);

            List<PromotionStackableRule> validRules = new List<PromotionStackableRule>(this.rules);


            foreach (long tgPromotionRuleUid in tgPromotionRuleUids)
            {

                for (int i = validRules.Count - 1; i >= 0; i--)
                {

                    PromotionStackableRule promotionStackableRule = validRules[i];
                    if (!promotionStackableRule.PromotionRuleUids.Contains(tgPromotionRuleUid))
                    {
                        validRules.RemoveAt(i);
                    }
                }
            }

            return new SuperCouponConfig(validRules.Count > 0, true);
        }

        /// <summary>
        /// Rejects the item if any model's type refuses it, or if any discount already on the item
        /// matches one of the models. Both loops stop at the first hit.
        /// </summary>
        public virtual Boolean enjoyExceptDiscountModel(BasketItem tgBasketItem, IList<DiscountModel> tgDiscountModels)
        {

            foreach (DiscountModel tgDiscountModel in tgDiscountModels)
            {
                if (!DiscountModelTypeUtil.enjoyDiscount(tgBasketItem, tgDiscountModel.DiscountModelType))
                {
                    return false;
                }
            }


            foreach (DiscountComposite discountComposite in tgBasketItem.DiscountComposites)
            {

                if (BasketItemUtil.isMatchDiscountModel(tgDiscountModels, discountComposite.DiscountCompositeGroup.DiscountModel))
                {

                    return false;
                }
            }

            return true;
        }





        /// <summary>
        /// EnableSuperCoupon says whether a stacking rule allows the coupon promotions together.
        /// HasEffectCoupon says whether the basket already holds a coupon-opening promotion group.
        /// </summary>
        private class SuperCouponConfig
        {

            private Boolean enableSuperCoupon;
            private Boolean hasEffectCoupon;

            public SuperCouponConfig(Boolean enableSuperCoupon, Boolean hasEffectCoupon)
            {

                this.enableSuperCoupon = enableSuperCoupon;
                this.hasEffectCoupon = hasEffectCoupon;
            }

            public Boolean EnableSuperCoupon
            {
                get
                {
                    return enableSuperCoupon;
                }
                set
                {
                    this.enableSuperCoupon = value;
                }
            }

            public Boolean HasEffectCoupon
            {
                get
                {
                    return hasEffectCoupon;
                }
                set
                {
                    this.hasEffectCoupon = value;
                }
            }
        }
    }
}
