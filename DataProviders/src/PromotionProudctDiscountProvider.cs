/*
 * Reads enabled product discount and privilege card discount promotions from SQLite and groups
 * their per-product discount rows by promotion rule. QueryPromotionProudctDiscount builds the SQL
 * and its parameters, adding the time-window and coupon filters only when those arguments are
 * given, and passes them to LoadPromotionProudctDiscounts. The loader keeps a dictionary from rule
 * uid to group alongside the result list. The first row of a rule builds the group with its rule,
 * shopping card and coupon data, and every row, including that first one, appends one
 * PromotionProductDiscount. Any failure is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.domain;
using PeltaLin.Domain.Objects;
using System.Data.SQLite;
using PeltaLin.Infrastructure.Data.Log;
using System.Linq;

namespace DataProviders
{
    class PromotionProudctDiscountProvider
    {
        /// <summary>
        /// 查询商品折扣优惠/特权卡商品折扣优惠
        /// </summary>
        /// <param name="userId">用户编号</param>
        /// <param name="now">现在的时间</param>
        /// <param name="promotionCouponUid">优惠券的编号，优惠券可选</param>
        /// <returns></returns>
        internal static IList<PromotionProductDiscountGroup> QueryPromotionProudctDiscount(int? userId, DateTime? now, long? promotionCouponUid)
        {
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            string sqlSafe = "select ppd.productUid, ppd.discount, ppd.discountPrice, ppd.discountType, ppd.promotionRuleUid, ppd.promotionProductSelectionRuleUid ";
            sqlSafe+=",pr.cronExpression,pr.excludeDateTime,pr.enjoyCustomerDiscount,pr.maxDiscountableQuantity, pr.promotionCouponUid, pr.discountHighPriceProductFirst,pr.forCustomer,pr.startdatetime,pr.enddatetime,pr.shoppingCardRuleUid,pr.useType,pr.name,pr.paymethods,pr.modes,pr.type,pr.userId,pr.customerLimitTimes ";
            sqlSafe += "from promotionrule pr inner join promotionproductdiscount ppd on ppd.promotionRuleUid = pr.uid ";
            // Only rules of these two types with enable equal to 1 are read, and the joined set
            // has one row per product discount with the rule columns repeated on each.
            sqlSafe += "where pr.type in ('PromotionProductDiscount', 'PrivilegeCardDiscount') and pr.`enable` = 1 ";
            if (now != null)
            {
                // Both bounds are inclusive, so a rule whose start or end equals now still
                // qualifies; the value is bound as a year-first, fixed-width string with one
                // fractional-second digit.
                sqlSafe += "and pr.startDatetime <= @NowDate and pr.endDatetime >= @NowDate ";
                paras.Add(new SQLiteParameter("@NowDate", now.Value.ToString("yyyy-MM-dd HH:mm:ss.f")));
            }
            if (promotionCouponUid != null)
            {
                // When a coupon uid is given, only rules tied to that coupon are returned; with
                // none, coupon-linked and coupon-free rules are both included.
                sqlSafe += "and pr.promotionCouponUid = @PromotionCouponUid ";
                paras.Add(new SQLiteParameter("@PromotionCouponUid", promotionCouponUid));
            }
            // This order decides the order of the returned groups, since a group is appended when
            // its first row is seen. Rows (rule 5, discount 0.9), (rule 3, 0.8), (rule 5, 0.7)
            // give groups [5, 3], with rule 5 holding two discounts. Equal discounts put the lower
            // rule uid first.
            sqlSafe += "order by ppd.discount desc,pr.uid asc ";
            return LoadPromotionProudctDiscounts(sqlSafe, paras);
        }

        private static IList<PromotionProductDiscountGroup> LoadPromotionProudctDiscounts(string sqlSafe, List<SQLiteParameter> param)
        {
            // groupDic finds the existing group for a rule uid, while groups keeps the groups in
            // first-seen order; both are updated together for each new group.
            IDictionary<long, PromotionProductDiscountGroup> groupDic = new Dictionary<long, PromotionProductDiscountGroup>();
            IList<PromotionProductDiscountGroup> groups = new List<PromotionProductDiscountGroup>();
            try
            {
                using (DBThreadDataReader reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
                {
                    while (reader.Read())
                    {
                        long promotionRuleUid;
                        promotionRuleUid = Convert.ToInt64(reader["promotionRuleUid"]);
                        PromotionProductDiscountGroup group = null;
                        // Rule-level columns are read only from the first row of each rule; later
                        // rows of the same rule repeat them and are not read again.
                        if (!groupDic.TryGetValue(promotionRuleUid, out group))
                        {
                            group = new PromotionProductDiscountGroup();
                            group.PromotionRule.Uid = promotionRuleUid;
                            
                            //商品折扣信息
                            if (!System.DBNull.Value.Equals(reader["maxDiscountableQuantity"]))
                                group.MaxDiscountableQuantity = Convert.ToDecimal(reader["maxDiscountableQuantity"]);

                            if (!System.DBNull.Value.Equals(reader["discountHighPriceProductFirst"]))
                                group.DiscountHighPriceProductFirst = Convert.ToInt32(reader["discountHighPriceProductFirst"]);

                            //促销规则信息

                            if (!System.DBNull.Value.Equals(reader["useType"]))
                                group.PromotionRule.UseType = Convert.ToInt32(reader["useType"]);

                            if (!System.DBNull.Value.Equals(reader["forCustomer"]))
                                group.PromotionRule.ForCustomer = Convert.ToInt32(reader["forCustomer"]);

                            if (!System.DBNull.Value.Equals(reader["CronExpression"]))
                                group.PromotionRule.CronExpression = Convert.ToString(reader["CronExpression"]);

                            if (!System.DBNull.Value.Equals(reader["StartDateTime"]))
                                group.PromotionRule.StartDateTime = Convert.ToDateTime(reader["StartDateTime"]);

                            if (!System.DBNull.Value.Equals(reader["EndDateTime"]))
                                group.PromotionRule.EndDateTime = Convert.ToDateTime(reader["EndDateTime"]);

                            if (!System.DBNull.Value.Equals(reader["ExcludeDateTime"]))
                                group.PromotionRule.ExcludeDateTime = Convert.ToString(reader["ExcludeDateTime"]);

                            if (!System.DBNull.Value.Equals(reader["name"]))
                                group.PromotionRule.Name = Convert.ToString(reader["name"]);

                            if (!System.DBNull.Value.Equals(reader["enjoyCustomerDiscount"]))
                                group.PromotionRule.EnjoyCustomerDiscount = (Convert.ToInt32(reader["enjoyCustomerDiscount"]) == 1);

                            if (!System.DBNull.Value.Equals(reader["paymethods"]))
                                group.PromotionRule.Paymethods = Convert.ToString(reader["paymethods"]);

                            if (!System.DBNull.Value.Equals(reader["modes"]))
                                group.PromotionRule.Modes = Convert.ToString(reader["modes"]).Split(',').ToList<string>();

                            if (!System.DBNull.Value.Equals(reader["type"]))
                                group.PromotionRule.Type = Convert.ToString(reader["type"]);
                            if (!System.DBNull.Value.Equals(reader["userId"]))
                                group.PromotionRule.UserId = Convert.ToInt64(reader["userId"]);
                            if (!System.DBNull.Value.Equals(reader["customerLimitTimes"]))
                                group.PromotionRule.CustomerLimitTimes = Convert.ToInt32(reader["customerLimitTimes"]);

                            if (!System.DBNull.Value.Equals(reader["ShoppingCardRuleUid"]))
                                group.ShoppingCardRule.Uid = Convert.ToInt64(reader["ShoppingCardRuleUid"]);

                            if (!System.DBNull.Value.Equals(reader["promotionCouponUid"]))
                                group.PromotionCoupon.Uid = Convert.ToInt64(reader["promotionCouponUid"]);

                            groups.Add(group);
                            groupDic[promotionRuleUid] = group;
                        }
                        // Each row, including the one that created the group, contributes exactly
                        // one discount entry, and any NULL column leaves that property at the
                        // object's default.
                        PromotionProductDiscount discount = new PromotionProductDiscount();
                        if (!System.DBNull.Value.Equals(reader["productUid"]))
                            discount.ProductUid = Convert.ToInt64(reader["productUid"]);

                        if (!System.DBNull.Value.Equals(reader["discount"]))
                            discount.Discount = Convert.ToDecimal(reader["discount"]);

                        if (!System.DBNull.Value.Equals(reader["discountPrice"]))
                            discount.DiscountPrice = Convert.ToDecimal(reader["discountPrice"]);

                        if (!System.DBNull.Value.Equals(reader["discountType"]))
                            discount.DiscountType = Convert.ToInt32(reader["discountType"]);

                        if (!System.DBNull.Value.Equals(reader["promotionProductSelectionRuleUid"]))
                            discount.PromotionProductSelectionRuleUid = Convert.ToInt64(reader["promotionProductSelectionRuleUid"]);

                        group.addPromotionProductDiscount(discount);
                    }
                }
                // An empty result set gives an empty list, not null.
                return groups;
            }
            catch (Exception ex)
            {
                // Only the message is logged here, and the exception is rethrown so the caller
                // sees the failure instead of a partial result.
                LoggerFactory.GetLogger().ErrorAsync(ex.Message);
                throw ex;
            }
        }
    }
}
