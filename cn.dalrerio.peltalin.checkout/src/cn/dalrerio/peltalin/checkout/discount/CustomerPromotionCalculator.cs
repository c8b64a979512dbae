/*
 * Decides whether the customer member discount should replace the promotions that can be shared
 * with it. calculate fetches the registered customer rule and, when it is open, chooseMostDiscount
 * gets each item's shareable promotion composites from getEnableGroup: chooseGroup collects
 * groups, filterGroupByCustomerDiscount drops groups whose items all hold the customer model
 * already, and parseGroup regroups the rest by item. It then totals the promotion savings against
 * what the customer discount would save. Only when the customer total is strictly larger does it
 * strip promotions and add customer discounts. enjoyExceptCompareDiscount sets MatchType to 2 on
 * promotion models for one check and then restores the saved values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.discount.rule;
using cn.dalrerio.peltalin.checkout.util;

namespace cn.dalrerio.peltalin.checkout.discount
{
    /// <summary>
    /// 计算消费大客户会员折扣的优惠.
    /// </summary>

    public class CustomerPromotionCalculator
    {

        /// <summary>
        /// Created once. The explicit static constructor keeps the type from being marked
        /// beforefieldinit, so this field is initialised when the type is first used; no per-call
        /// state lives on the instance.
        /// </summary>
        private static CustomerPromotionCalculator instance = new CustomerPromotionCalculator();

        static CustomerPromotionCalculator()
        {

        }

        private CustomerPromotionCalculator()
        {

        }

        public static CustomerPromotionCalculator Instance
        {
            get
            {
                return instance;
            }
        }

        public virtual void calculate(DiscountContext context, DiscountResult result)
        {
            // Takes the first rule registered for the customer discount model type; the as cast
            // yields null if that entry is not a CustomerDiscountRule.
            CustomerDiscountRule customerDiscountRule = DiscountRegistrator.Instance.getDiscountRules(context, DiscountModelType.CUSTOMER_DISCOUNT)[0] as CustomerDiscountRule;
            if (!customerDiscountRule.isOpenCustomerDiscount(context, result))
            {
                return;
            }
            chooseMostDiscount(context, result, customerDiscountRule);
        }

        /// <summary>
        /// 计算会员折扣与促销共享情况下选取优惠总额最高的方案进行优惠.
        /// </summary>
        private void chooseMostDiscount(DiscountContext context, DiscountResult result, CustomerDiscountRule customerDiscountRule)
        {

            IList<DiscountModel> promotionDiscountModels = getPromotionDiscountModels();

            DiscountModel customerDiscountModel = getCustomerDiscountModel();

            IDictionary<BasketItem, IList<DiscountComposite>> enableDiscountCompositeGroups = getEnableGroup(context, result, promotionDiscountModels, customerDiscountModel);

            // With nothing shareable, the promotions already applied stay as they are.
            if (enableDiscountCompositeGroups.Count <= 0)
            {
                return;
            }

            // These are two running sums over every item in the map: customerTotalDiscount is what
            // the customer discount would save, and totalMoney is what the shareable promotions
            // already save.
            decimal? customerTotalDiscount = decimal.Zero;

            decimal? totalMoney = decimal.Zero;
            decimal? discountMoney;
            IList<DiscountComposite> discountComposites;
            foreach (BasketItem basketItem in enableDiscountCompositeGroups.Keys)
            {
                discountComposites = enableDiscountCompositeGroups[basketItem];
                discountMoney = getDiscountMoney(discountComposites);
                totalMoney = totalMoney + discountMoney;
                // Items the rule refuses, or that cannot take the customer model alongside these
                // promotions, still add to totalMoney but not to the customer side, which tilts
                // the comparison toward keeping promotions.
                if (customerDiscountRule.enableCustomerDiscount(context, basketItem))
                {
                    if (enjoyExceptCompareDiscount(basketItem, discountComposites, customerDiscountModel))
                    {
                        decimal? basketMoney = basketItem.getTotalMoney(DiscountMode.Enjoy_Promotion) + discountMoney;
                        if (basketItem.isOpenCustomerDiscount())
                        {
                            // Percentage case: basketMoney 100 with CustomerDiscount 90 saves 100
                            // * (100 - 90) / 100 = 10.
                            customerTotalDiscount = customerTotalDiscount + basketMoney * (100 - basketItem.CustomerDiscount) / 100;

                        }
                        else
                        {
                            // Fixed member price case: basketMoney 100 with CustomerPrice 8 and
                            // Quantity 10 saves 100 - round(80) = 20.
                            customerTotalDiscount = customerTotalDiscount + basketMoney - NumberUtil.getMoneyAfterRound(basketItem.CustomerPrice * basketItem.Quantity);
                        }

                    }
                }

            }
            //判断促销的折扣金额是否大于会员折扣的金额.
            if (customerTotalDiscount.Value.CompareTo(decimal.Zero) <= 0)
            {
                return;
            }
            // Ties and smaller customer savings keep the promotions; the switch happens only when
            // the customer saving is strictly greater.
            if (customerTotalDiscount.Value.CompareTo(totalMoney) <= 0)
            {
                return;
            }
            // One shared customer group collects the customer composites added for all items
            // below.
            DiscountCompositeGroup customerDiscountCompositeGroup = new DiscountCompositeGroup(result, customerDiscountModel);


            //优先使用会员
            foreach (BasketItem basketItem in enableDiscountCompositeGroups.Keys)
            {
                // Only the model of the first entry in the item's list is removed. parseGroup
                // fills that list from the end of the item's composites backwards, so this is the
                // last shareable one the item holds. Its MatchType is set to 2 and not restored.
                DiscountModel discountModel = enableDiscountCompositeGroups[basketItem][0].DiscountCompositeGroup.DiscountModel;
                discountModel.MatchType = 2;
                basketItem.removeDiscountComposites(discountModel);

                IList<DiscountComposite> discountCompositesList = enableDiscountCompositeGroups[basketItem];
                // The check uses the separate list built in parseGroup, not the item's own
                // composite list, so it sees the same promotions as the comparison pass.
                if (enjoyExceptCompareDiscount(basketItem, discountCompositesList, customerDiscountModel))
                {
                    customerDiscountRule.tryAddCustomerDiscount(result, basketItem, customerDiscountCompositeGroup);
                }
            }
        }

        /**
         * 获取优惠集合的金额.
         */
        private decimal? getDiscountMoney(IList<DiscountComposite> discountComposites)
        {
            decimal? discountMoney = decimal.Zero;
            foreach (DiscountComposite discountComposite in discountComposites)
            {
                discountMoney = discountMoney + discountComposite.DiscountMoney;
            }
            return discountMoney;
        }

        /// <summary>
        /// 去除会员折扣享受时的判断(正向折扣享受时优惠金额比较).
        /// </summary>
        private bool enjoyExceptCompareDiscount(BasketItem basketItem, IList<DiscountComposite> discountComposites, DiscountModel customerDiscountModel)
        {

            // Holds the original MatchType of each distinct model, saved before it is overwritten
            // so the restore loop can put it back.
            IDictionary<DiscountModel, int> discountMatchTypes = new Dictionary<DiscountModel, int>();
            IList<DiscountModel> discountModels = new List<DiscountModel>();

            foreach (DiscountComposite discountComposite in discountComposites)
            {
                DiscountModel discountModel = discountComposite.DiscountCompositeGroup.DiscountModel;
                int discountModelMathType;
                // Only the first sighting is saved: by the second sighting a model shared by two
                // composites is already set to 2, and saving it again would lose the original.
                if (!discountMatchTypes.TryGetValue(discountModel, out discountModelMathType))
                {
                    discountMatchTypes[discountModel] = discountModel.MatchType;
                }
                discountModel.MatchType = 2;
                // A model is added once per composite, so discountModels may hold duplicates.
                discountModels.Add(discountModel);
            }

            // The eligibility test runs while every listed promotion model reports MatchType 2,
            // and its result is taken before the restore below.
            bool ret = basketItem.enjoyDiscountModel(customerDiscountModel, discountModels);

            foreach (DiscountModel discountModel in discountMatchTypes.Keys)
            {
                discountModel.MatchType = discountMatchTypes[discountModel];
            }
            return ret;
        }

        /// <summary>
        /// 将明细商品分组进行计算,组合成一个优惠组包含会员优惠信息.
        /// 如果购物车中存在会员价和促销共享的促销活动则将会员带入组合活动中.
        /// </summary>
        private IDictionary<BasketItem, IList<DiscountComposite>> parseGroup(IList<DiscountCompositeGroup> groups)
        {
            // 获取优惠明细商品列表.
            IList<BasketItem> basketItems = new List<BasketItem>();

            // First pass: collects distinct basket items in first-seen order, using list Contains
            // so each item appears once.
            foreach (DiscountCompositeGroup compositeGroupo in groups)
            {

                foreach (DiscountComposite composite in compositeGroupo.DiscountComposites)
                {
                    BasketItem basketItem = composite.BasketItem;
                    if (!basketItems.Contains(basketItem))
                    {
                        basketItems.Add(basketItem);
                    }
                }
            }

            IDictionary<BasketItem, IList<DiscountComposite>> basketItemGroup = new Dictionary<BasketItem, IList<DiscountComposite>>();

            foreach (BasketItem basketItem in basketItems)
            {
                IList<DiscountComposite> discountCompositesMyself = null;
                basketItemGroup.TryGetValue(basketItem, out discountCompositesMyself);
                if (discountCompositesMyself == null)
                {
                    discountCompositesMyself = new List<DiscountComposite>();
                    basketItemGroup[basketItem] = discountCompositesMyself;
                }

                IList<DiscountComposite> discountComposites = basketItem.DiscountComposites;
                // 取优惠信息中含有会员优惠的信息.
                for (int i = discountComposites.Count - 1; i >= 0; i--)
                {
                    // Walks the item's composites from last to first and keeps those whose group
                    // was collected, so each result list is in the reverse of the item's order;
                    // chooseMostDiscount relies on its index 0.
                    DiscountComposite discountComposite = discountComposites[i];
                    if (groups.Contains(discountComposite.DiscountCompositeGroup))
                    {
                        discountCompositesMyself.Add(discountComposite);
                    }
                }
            }
            return basketItemGroup;
        }

        /// <summary>
        /// 获取能够和会员共享的折扣组包含会员优惠信息.
        /// </summary>
        private IDictionary<BasketItem, IList<DiscountComposite>> getEnableGroup(DiscountContext context, DiscountResult result,
                IList<DiscountModel> promotionDiscountModels, DiscountModel customerDiscountModel)
        {

            // 将能与会员共享的折扣组进行存储.
            IList<DiscountCompositeGroup> groups = new List<DiscountCompositeGroup>();

            // Groups are gathered across all discount items without duplicates, because
            // chooseGroup checks membership before adding.
            foreach (BasketItem basketItem in result.DiscountBasketItems)
            {
                chooseGroup(groups, context, basketItem, promotionDiscountModels, customerDiscountModel);
            }

            // 去除全是享受会员的优惠信息.
            filterGroupByCustomerDiscount(groups, customerDiscountModel);
            return parseGroup(groups);
        }

        private void filterGroupByCustomerDiscount(IList<DiscountCompositeGroup> groups,
                DiscountModel customerDiscountModel)
        {
            // Walks backwards so a removal does not shift entries still to be visited.
            for (int i = groups.Count - 1; i >= 0; i--)
            {
                DiscountCompositeGroup group = groups[i];
                if (hasAllCombineCustomerDiscount(group, customerDiscountModel))
                {
                    groups.Remove(group);
                }
            }
        }

        private bool hasAllCombineCustomerDiscount(DiscountCompositeGroup group,
                DiscountModel customerDiscountModel)
        {

            // A group with no composites passes vacuously and is therefore removed by the caller.
            foreach (DiscountComposite composite in group.DiscountComposites)
            {
                if (!composite.BasketItem.hasDiscountModel(customerDiscountModel))
                {
                    return false;
                }
            }
            return true;
        }

        private void chooseGroup(IList<DiscountCompositeGroup> groups, DiscountContext context, BasketItem basketItem,
                IList<DiscountModel> promotionDiscountModels, DiscountModel customerDiscountModel)
        {

            // Scans from the item's last composite backwards and stops at the first group that is
            // the customer model, is not a shareable promotion type, or has a coupon card open;
            // earlier composites are then never looked at. Example: composites [combo, coupon-card
            // group, half price] yield only the half price group. Groups already collected are
            // skipped without stopping the scan.
            for (int i = basketItem.DiscountComposites.Count - 1; i >= 0; i--)
            {
                DiscountComposite discountComposite = basketItem.DiscountComposites[i];
                DiscountCompositeGroup group = discountComposite.DiscountCompositeGroup;
                if (!groups.Contains(group))
                {
                    DiscountModel discountModel = group.DiscountModel;
                    if (discountModel.isMatch(customerDiscountModel) || !BasketItemUtil.isMatchDiscountModel(promotionDiscountModels, discountModel)
                        || discountModel.PromotionRuleConfiguration.isOpenCouponCard())
                    {
                        break;
                    }
                    groups.Add(group);
                }
            }
        }

        private DiscountModel getCustomerDiscountModel()
        {
            return new DiscountModel(DiscountModelType.CUSTOMER_DISCOUNT);
        }

        /// <summary>
        /// 获取能够和会员共享的促销模型.
        /// </summary>
        private IList<DiscountModel> getPromotionDiscountModels()
        {

            // Seven promotion types count as shareable with the member discount, and any other
            // type stops chooseGroup's scan; new model objects are built on every call.
            List<DiscountModel> shareCustomerPromotionDiscountModels = new List<DiscountModel>();

            //加入全场促销模型.
            shareCustomerPromotionDiscountModels.Add(new DiscountModel(DiscountModelType.PROMOTION_GIFT));

            //加入组合促销模型.
            shareCustomerPromotionDiscountModels.Add(new DiscountModel(DiscountModelType.PROMOTION_COMBO));

            // 加入商品半价.
            shareCustomerPromotionDiscountModels.Add(new DiscountModel(DiscountModelType.PROMOTION_PRODUCT_HALF_PRICE));

            // 加入商品特价.
            shareCustomerPromotionDiscountModels.Add(new DiscountModel(DiscountModelType.PROMOTION_PRODUCT_DISCOUNT));

            // 加入商品特价非第一件.
            shareCustomerPromotionDiscountModels.Add(new DiscountModel(DiscountModelType.PROMOTION_GRADIENT_DISCOUNT));

            // 加入商品换购.
            shareCustomerPromotionDiscountModels.Add(new DiscountModel(DiscountModelType.PROMOTION_PRODUCT_REDEMPTION));

            // 加入优惠赠券.
            shareCustomerPromotionDiscountModels.Add(new DiscountModel(DiscountModelType.PROMOTION_CASH_BACK));

            return shareCustomerPromotionDiscountModels;

        }

    }

}
