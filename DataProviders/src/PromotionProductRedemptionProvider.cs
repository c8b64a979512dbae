/*
 * Reads product redemption promotions in their single-row form. Each enabled rule of type
 * PromotionProductRedemption, joined to its promotionproductredemption row, becomes one
 * PromotionProductRedemption object. QueryPromotionProductRedemption builds the filtered, ordered
 * query, and LoadPromotionProductRedemption maps the rows. The redeemable products stay as the raw
 * redemptionProductsAndCount text and are not parsed here.
 */
using cn.dalrerio.peltalin.checkout.domain;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using cn.dalrerio.peltalin.checkout.util;
using PeltaLin.Infrastructure.Data.Log;

namespace DataProviders
{
    class PromotionProductRedemptionProvider
    {
        /// <summary>
        /// 获取所有赎买
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="now"></param>
        /// <param name="promotionCouponUid"></param>
        /// <returns></returns>
        internal static IList<PromotionProductRedemption> QueryPromotionProductRedemption(int? userId, DateTime? now, long? promotionCouponUid)
        {
            var param = new List<SQLiteParameter>();
            var sql = "select ppr.requireTotalAmount, ppr.redemptionProductsAndCount, ppr.redemptionPrice, ppr.promotionRuleUid ";
            sql += ",pr.cronExpression,pr.excludeDateTime, pr.promotionCouponUid, pr.forCustomer,pr.startdatetime,pr.enddatetime,pr.shoppingCardRuleUid,pr.useType,pr.name,pr.paymethods,pr.modes,pr.type,pr.userId,pr.customerLimitTimes ";
            sql += "from promotionrule pr inner join promotionproductredemption ppr on ppr.promotionRuleUid = pr.uid ";

            sql += "where pr.type in ('PromotionProductRedemption') and pr.enable = 1 ";
            if (now != null)
            {
                sql += "and pr.startDatetime <= @NowDate and pr.endDatetime >= @NowDate ";
                // now is sent as formatted text to tenths of a second, the same format the
                // redemption group query uses.
                param.Add(new SQLiteParameter("@NowDate", now.Value.ToString("yyyy-MM-dd HH:mm:ss.f")));
            }
            if (promotionCouponUid != null)
            {
                sql += "and pr.promotionCouponUid = @PromotionCouponUid ";
                param.Add(new SQLiteParameter("@PromotionCouponUid", promotionCouponUid));
            }
            sql += "order by ppr.requireTotalAmount desc,pr.uid asc ";

            return LoadPromotionProductRedemption(sql, param);
        }

        /// <summary>
        /// 根据sql read出赎买
        /// </summary>
        /// <param name="sqlSafe"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private static IList<PromotionProductRedemption> LoadPromotionProductRedemption(string sqlSafe, List<SQLiteParameter> param)
        {
            IList<PromotionProductRedemption> promotionProductRedemptions = new List<PromotionProductRedemption>();
            try
            {
                using (var reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
                {
                    while (reader.Read())
                    {
                        PromotionProductRedemption redemption = new PromotionProductRedemption();
                        if (DBNull.Value != reader["redemptionPrice"]) redemption.RedemptionPrice = Convert.ToDecimal(reader["redemptionPrice"]);
                        // Kept as the stored text, whereas PromotionProductProvider parses this
                        // same column into basket items.
                        if (DBNull.Value != reader["redemptionProductsAndCount"]) redemption.RedemptionProductsAndCount = (reader["redemptionProductsAndCount"]).ToString();
                        if (DBNull.Value != reader["requireTotalAmount"]) redemption.RequireTotalAmount = Convert.ToDecimal(reader["requireTotalAmount"]);

                        if (DBNull.Value != reader["promotionRuleUid"]) redemption.PromotionRule.Uid = Convert.ToInt64(reader["promotionRuleUid"]);
                        if (DBNull.Value != reader["useType"]) redemption.PromotionRule.UseType = Convert.ToInt32(reader["useType"]);
                        // This query selects no enjoyCustomerDiscount column, so, unlike in the
                        // group provider, that flag is not set from the row.
                        if (DBNull.Value != reader["forCustomer"]) redemption.PromotionRule.ForCustomer = Convert.ToInt32(reader["forCustomer"]);
                        if (DBNull.Value != reader["CronExpression"]) redemption.PromotionRule.CronExpression = Convert.ToString(reader["CronExpression"]);
                        if (DBNull.Value != reader["StartDateTime"]) redemption.PromotionRule.StartDateTime = Convert.ToDateTime(reader["StartDateTime"]);
                        if (DBNull.Value != reader["EndDateTime"]) redemption.PromotionRule.EndDateTime = Convert.ToDateTime(reader["EndDateTime"]);
                        if (DBNull.Value != reader["ExcludeDateTime"]) redemption.PromotionRule.ExcludeDateTime = Convert.ToString(reader["ExcludeDateTime"]);
                        if (DBNull.Value != reader["name"]) redemption.PromotionRule.Name = Convert.ToString(reader["name"]);
                        if (DBNull.Value != reader["paymethods"]) redemption.PromotionRule.Paymethods = Convert.ToString(reader["paymethods"]);
                        // A comma separated value such as a,b becomes the list [a, b].
                        if (DBNull.Value != reader["modes"]) redemption.PromotionRule.Modes = Convert.ToString(reader["modes"]).Split(',').ToList();
                        if (DBNull.Value != reader["type"]) redemption.PromotionRule.Type = Convert.ToString(reader["type"]);
                        if (DBNull.Value != reader["userId"]) redemption.PromotionRule.UserId = Convert.ToInt64(reader["userId"]);
                        if (DBNull.Value != reader["customerLimitTimes"]) redemption.PromotionRule.CustomerLimitTimes = Convert.ToInt32(reader["customerLimitTimes"]);

                        if (DBNull.Value != reader["promotionCouponUid"]) redemption.PromotionCoupon.Uid = Convert.ToInt64(reader["promotionCouponUid"]);
                        if (DBNull.Value != reader["ShoppingCardRuleUid"]) redemption.ShoppingCardRule.Uid = Convert.ToInt64(reader["ShoppingCardRuleUid"]);
                        promotionProductRedemptions.Add(redemption);
                    }
                }
                // The list is returned only after the using block has disposed the reader without
                // an error.
                return promotionProductRedemptions;
            }
            catch (Exception e)
            {
                LoggerFactory.GetLogger().ErrorAsync(e.Message);
                throw e;
            }
        }
    }
}
