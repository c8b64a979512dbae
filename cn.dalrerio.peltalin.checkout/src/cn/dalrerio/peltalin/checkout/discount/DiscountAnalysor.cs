/*
 * Turns a computed checkout discount result into a flat list of DiscountAnalysis rows, each
 * carrying a name, an activity type and either a discount or an original amount. analyze() builds
 * the list on its first call and caches it in items. It fills the list in three passes: one row
 * per discount configuration reported by result, then an optional payment surcharge row, then an
 * optional rounding row. addDiscountAmount picks a per-kind builder for each configuration by its
 * model type. Each builder creates a new row, copies the usage count and the used discount money
 * from the configuration, and appends the row to the shared items list.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.vo;
using PosCheckout.cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount {
    /// <summary>
    /// 优惠解析与统计
    /// </summary>
    public class DiscountAnalysor {
        private DiscountContext context;
        /// <summary>
        /// Every amount in the rows is read from this object. Because the list is built only on the
        /// first analyze() call, later changes to result are not reflected in the cached rows.
        /// </summary>
        private DiscountResult result;

        /// <summary>
        /// Only stores the two references and checks neither of them, so a null result first
        /// surfaces as an exception inside analyze().
        /// </summary>
        public DiscountAnalysor(DiscountContext context, DiscountResult result) {
            this.context = context;
            this.result = result;
        }

        /// <summary>
        /// 优惠明细列表
        /// </summary>
        private List<DiscountAnalysis> items;

        /// <summary>
        /// 优惠解析统计
        /// </summary>
        public List<DiscountAnalysis> analyze() {
            // Later calls return the same list instance without rebuilding it, so a caller that
            // edits the returned list also edits the cached rows.
            if (items != null) {
                return items;
            }
            // The call order fixes the row order: the discount rows in configuration order, then
            // the surcharge row, then the rounding row.
            items = new List<DiscountAnalysis>();
            addDiscountAmount();
            addSurchargeFee();
            addRoundAmount();
            return items;
        }

        /// <summary>
        /// 构建优惠统计数据
        /// </summary>
        private void addDiscountAmount() {
            // Each configuration adds at most one row. A model type that has no case in the switch
            // below adds nothing.
            List<DiscountConfiguration> configurations = result.getPromotionRuleConfigurationCount();

            foreach (DiscountConfiguration configuration in configurations) {
                switch (configuration.DiscountModelType) {
                    //积分兑换产品和金额
                    case DiscountModelType.CUSTOMER_POINT_EXCHANGE_PRODUCT_AND_MONEY:
                        addCustomerPointExchangeProductAndMoney(configuration);
                        break;
                    //积分兑换产品
                    case DiscountModelType.CUSTOMER_POINT_EXCHANGE_PRODUCT:
                        addCustomerPointExchangeProduct(configuration);
                        break;
                    //积分抵现
                    case DiscountModelType.CUSTOMER_POINT_EXCHANGE_MONEY:
                        addCustomerPointExchangeMoney(configuration);
                        break;
                    //单品折扣
                    case DiscountModelType.MANUAL_DISCOUNT:
                        addManualDiscount(configuration);
                        break;
                    //整单折扣
                    case DiscountModelType.ENTIRE_DISCOUNT:
                        addEntireDiscount(configuration);
                        break;
                    //赠品促销
                    case DiscountModelType.PROMOTION_GIFT:
                        addPromotion(configuration, ActivityType.PROMOTION_GIFT);
                        break;
                    //组合促销
                    case DiscountModelType.PROMOTION_COMBO:
                        // A combo promotion that has the customer pass product flag set is
                        // reported as a pass-card discount under a fixed name, not under the
                        // promotion rule's name.
                        if (configuration.Configuration.isOpenCustomerPassProduct()) {
                            addCustomerPassProductDiscount(configuration);
                        } else {
                            addPromotion(configuration, ActivityType.PROMOTION_COMBO);
                        }
                        break;
                    //商品第二件半价
                    case DiscountModelType.PROMOTION_PRODUCT_HALF_PRICE:
                        addPromotion(configuration, ActivityType.PROMOTION_PRODUCT_HALF_PRICE);
                        break;
                    //单品折扣
                    case DiscountModelType.PROMOTION_PRODUCT_DISCOUNT:
                        // A product discount with the shopping card flag set is reported as a
                        // shopping card row instead of a promotion row.
                        if (configuration.Configuration.isOpenShoppingCard()) {
                            addShoppingCardDiscount(configuration);
                        } else {
                            addPromotion(configuration, ActivityType.PROMOTION_PRODUCT_DISCOUNT);
                        }
                        break;
                    //梯度折扣
                    case DiscountModelType.PROMOTION_GRADIENT_DISCOUNT:
                        addPromotion(configuration, ActivityType.PROMOTION_GRADIENT_DISCOUNT);
                        break;
                    //单品换购
                    case DiscountModelType.PROMOTION_PRODUCT_REDEMPTION:
                        addPromotion(configuration, ActivityType.PROMOTION_PRODUCT_REDEMPTION);
                        break;
                    //满赠返现
                    case DiscountModelType.PROMOTION_CASH_BACK:
                        addPromotion(configuration, ActivityType.PROMOTION_CASH_BACK);
                        break;
                    //会员折扣
                    case DiscountModelType.CUSTOMER_DISCOUNT:
                        addCustomerDiscount(configuration);
                        break;
                    //次卡折扣
                    case DiscountModelType.CUSTOMER_PASS_PRODUCT_DISCOUNT:
                        addCustomerPassProductDiscount(configuration);
                        break;
                }
            }
        }

        /// <summary>
        /// 构建优惠统计数据(抹零)
        /// </summary>
        private void addRoundAmount() {
            // The rounding amount is stored with its sign unchanged. A zero amount adds no row at
            // all.
            decimal amount = result.Rounding.Value;
            if (amount == 0) {
                return;
            }
            DiscountAnalysis analysis = new DiscountAnalysis();
            analysis.ActivityName = "抹零";
            analysis.ActivityType = ActivityType.ROUND_DISCOUNT;
            analysis.UsedTimes = 1;
            analysis.DiscountAmount = amount;
            items.Add(analysis);
        }

        /// <summary>
        /// 构建优惠统计数据(支付附加)
        /// </summary>
        private void addSurchargeFee() {
            // Negates the total additional fee so that the row reads as a discount. For example, a
            // fee of 5 becomes DiscountAmount -5, and a fee of -3 (a payment discount) becomes +3.
            // A total of zero adds no row.
            decimal surchargeFee = -1 * result.getTotalAdditionalFee(null).Value;
            if (surchargeFee == 0) {
                return;
            }
            DiscountAnalysis analysis = new DiscountAnalysis();
            analysis.ActivityName = "支付附加费/折扣";
            analysis.ActivityType = ActivityType.SURCHARGE_FEE;
            analysis.UsedTimes = 1;
            analysis.DiscountAmount = surchargeFee;
            items.Add(analysis);
        }


        /// <summary>
        /// 构建统计数据(消费税)
        /// </summary>
        private void addTaxFee() {
            // Unlike the discount rows, the tax goes into OriginalAmount and leaves DiscountAmount
            // unset. A zero tax adds no row.
            decimal taxFee = result.TaxFee.Value;
            if (taxFee == 0) {
                return;
            }
            DiscountAnalysis analysis = new DiscountAnalysis();
            analysis.ActivityName = "消费税";
            analysis.ActivityType = ActivityType.TAX_FEE;
            analysis.UsedTimes = 1;
            analysis.OriginalAmount = taxFee;
            items.Add(analysis);
        }

        /// <summary>
        /// 构建统计数据(服务费)
        /// </summary>
        private void addServiceFee() {
            // The service fee follows the same pattern as the tax row: it is stored in
            // OriginalAmount and skipped when it is zero.
            decimal serviceFee = result.ServiceFee.Value;
            if (serviceFee == 0) {
                return;
            }
            DiscountAnalysis analysis = new DiscountAnalysis();
            analysis.ActivityName = "服务费";
            analysis.ActivityType = ActivityType.SERVICE_FEE;
            analysis.UsedTimes = 1;
            analysis.OriginalAmount = serviceFee;
            items.Add(analysis);
        }

        /// <summary>
        /// 构建统计数据(购物卡折扣)
        /// </summary>
        private void addShoppingCardDiscount(DiscountConfiguration configuration) {
            DiscountAnalysis analysis = new DiscountAnalysis();
            analysis.ActivityName = "购物卡折扣";
            analysis.ActivityType = ActivityType.SHOPPING_CARD_DISCOUNT;
            // RuleUid comes from the shopping card rule, so the configuration must carry one when
            // the shopping card flag is set, or this line fails.
            analysis.RuleUid = configuration.Configuration.ShoppingCardRule.Uid;
            analysis.UsedTimes = configuration.UsedCount;
            analysis.DiscountAmount = configuration.getUsedDiscountMoney(null);
            items.Add(analysis);
        }

        /// <summary>
        /// 构建统计数据(次卡折扣)
        /// </summary>
        private void addCustomerPassProductDiscount(DiscountConfiguration configuration) {
            DiscountAnalysis analysis = new DiscountAnalysis();
            analysis.ActivityName = "次卡折扣";
            analysis.ActivityType = ActivityType.CUSTOMER_PASS_PRODUCT_DISCOUNT;
            // The pass product is read here on both paths that reach this method: the combo
            // promotion path with the flag set and the direct pass-product model type.
            analysis.RuleUid = configuration.Configuration.CustomerPassProduct.Uid;
            analysis.UsedTimes = configuration.UsedCount;
            analysis.DiscountAmount = configuration.getUsedDiscountMoney(null);
            items.Add(analysis);
        }

        /// <summary>
        /// 构建统计数据(会员折扣)
        /// </summary>
        private void addCustomerDiscount(DiscountConfiguration configuration) {
            DiscountAnalysis analysis = new DiscountAnalysis();
            analysis.ActivityName = "会员折扣";
            analysis.ActivityType = ActivityType.CUSTOMER_DISCOUNT;
            // A member discount is always counted as one use, whatever UsedCount the configuration
            // holds.
            analysis.UsedTimes = 1;
            analysis.DiscountAmount = configuration.getUsedDiscountMoney(null);
            items.Add(analysis);
        }

        /// <summary>
        /// 构建统计数据(整单折扣)
        /// </summary>
        private void addEntireDiscount(DiscountConfiguration configuration) {
            DiscountAnalysis analysis = new DiscountAnalysis();
            analysis.ActivityName = "整单折扣";
            analysis.ActivityType = ActivityType.ENTIRE_DISCOUNT;
            // A whole-order discount is always counted as a single use.
            analysis.UsedTimes = 1;
            analysis.DiscountAmount = configuration.getUsedDiscountMoney(null);
            items.Add(analysis);
        }

        /// <summary>
        /// 构建统计数据(单品折扣)
        /// </summary>
        private void addManualDiscount(DiscountConfiguration configuration) {
            DiscountAnalysis analysis = new DiscountAnalysis();
            analysis.ActivityName = "单品折扣";
            analysis.ActivityType = ActivityType.MANUAL_DISCOUNT;
            // A manual item discount is also fixed at one use, even when it applies to several
            // items.
            analysis.UsedTimes = 1;
            analysis.DiscountAmount = configuration.getUsedDiscountMoney(null);
            items.Add(analysis);
        }

        /// <summary>
        /// 构建统计数据(促销类)
        /// </summary>
        private void addPromotion(DiscountConfiguration configuration, ActivityType activityType) {
            DiscountAnalysis analysis = new DiscountAnalysis();
            // Promotion rows take their name from the rule itself, while every other kind of row
            // uses a fixed label.
            analysis.ActivityName = configuration.Configuration.PromotionRule.Name;
            analysis.ActivityType = activityType;
            analysis.RuleUid = configuration.Configuration.PromotionRule.Uid;
            // Convert.ToInt32 throws an OverflowException when the rule's user id falls outside
            // the Int32 range.
            analysis.RuleUserId = Convert.ToInt32(configuration.Configuration.PromotionRule.UserId.Value);
            // A gradient discount counts as one use per order. All other promotions report the
            // configuration's UsedCount.
            if (activityType == ActivityType.PROMOTION_GRADIENT_DISCOUNT) {
                analysis.UsedTimes = 1;
            } else {
                analysis.UsedTimes = configuration.UsedCount;
            }
            analysis.DiscountAmount = configuration.getUsedDiscountMoney(null);
            // The privilege card item id is copied for every promotion row, so the configuration's
            // CustomerPrivilegeCardItem must not be null here.
            analysis.CustomerPrivilegeCardItemId = configuration.Configuration.CustomerPrivilegeCardItem.id;
            items.Add(analysis);
        }

        /// <summary>
        /// 构建统计数据(积分抵现)
        /// </summary>
        private void addCustomerPointExchangeMoney(DiscountConfiguration configuration) {
            DiscountAnalysis analysis = new DiscountAnalysis();
            analysis.ActivityName = "积分抵现";
            // Point-for-cash rows report UsedCount, unlike the fixed single use given to member
            // and order discounts.
            analysis.ActivityType = ActivityType.CUSTOMER_POINT_EXCHANGE_MONEY_DISCOUNT;
            analysis.UsedTimes = configuration.UsedCount;
            analysis.DiscountAmount = configuration.getUsedDiscountMoney(null);
            items.Add(analysis);
        }

        /// <summary>
        /// 构建统计数据(积分兑换产品)
        /// </summary>
        private void addCustomerPointExchangeProduct(DiscountConfiguration configuration) {
            DiscountAnalysis analysis = new DiscountAnalysis();
            analysis.ActivityName = "积分兑换";
            // Reuses the same activity type as the product-and-money variant below, so consumers
            // cannot tell the two exchange kinds apart by type.
            analysis.ActivityType = ActivityType.CUSTOMER_POINT_EXCHANGE_PRODUCT_DISCOUNT;
            analysis.UsedTimes = configuration.UsedCount;
            analysis.DiscountAmount = configuration.getUsedDiscountMoney(null);
            items.Add(analysis);
        }

        /// <summary>
        /// 构建统计数据(积分兑换产品和现金)
        /// </summary>
        private void addCustomerPointExchangeProductAndMoney(DiscountConfiguration configuration) {
            DiscountAnalysis analysis = new DiscountAnalysis();
            analysis.ActivityName = "积分兑换";
            analysis.ActivityType = ActivityType.CUSTOMER_POINT_EXCHANGE_PRODUCT_DISCOUNT;
            // Of the two point exchange builders, only this one fills RuleUid, taking it from the
            // exchange rule.
            analysis.RuleUid = configuration.Configuration.CustomerPointExchangeRule.Uid;
            analysis.UsedTimes = configuration.UsedCount;
            analysis.DiscountAmount = configuration.getUsedDiscountMoney(null);
            items.Add(analysis);
        }

        /// <summary>
        /// 构建统计数据(购物车总额)
        /// </summary>
        private void addBasketAmount() {
            DiscountAnalysis analysis = new DiscountAnalysis();
            analysis.ActivityName = "商品";
            analysis.ActivityType = ActivityType.BASKET;
            analysis.UsedTimes = 1;
            // Records the basket's total original money in OriginalAmount as a single row named
            // for the goods, leaving DiscountAmount unset.
            analysis.OriginalAmount = result.getTotalOriginalMoney(null).Value;
            items.Add(analysis);
        }
    }
}
