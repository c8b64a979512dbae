/*
 * Loads cash-back promotions from the local SQLite tables. QueryPromotionCashBacks builds a select
 * that joins each cash-back row to its promotion rule and keeps only enabled rules of the two
 * cash-back types. LoadPromotionCashBacks turns every result row into a PromotionCashBack with its
 * rule, coupon and shopping-card references filled in. Each optional filter adds both SQL text and
 * a matching parameter, so the two must stay paired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeltaLin.Persistence.Sync;
using cn.dalrerio.peltalin.checkout.domain;
using System.Data.SQLite;
using PeltaLin.Infrastructure.Data.Log;

namespace DataProviders
{
    /// <summary>
    /// 返现活动数据操作
    /// </summary>
    class PromotionCashBackProvider
    {
        /// <summary>
        /// 查询返现活动
        /// 当为优惠券活动,传入该优惠卷
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="now">传入当前时间</param>
        /// <param name="promotionCouponUid">传入优惠券对应的促销活动</param>
        /// <returns></returns>
        internal static IList<PromotionCashBack> QueryPromotionCashBacks(int? userId, DateTime? now, long? promotionCouponUid)
        {
            var param = new List<SQLiteParameter>();
            // The selected column aliases are the names LoadPromotionCashBacks reads, so renaming
            // one here means renaming it there too.
            string sqlSafe = "select pcb.promotionRuleUid, pcb.uid as promotionCashBackUid, pcb.requireAmount, pcb.backAmount,pcb.promotionProductSelectionRuleUid,pcb.stackableQuantity ";
            sqlSafe += ",pr.cronExpression,pr.excludeDateTime,pr.promotionCouponUid,pr.enjoyCustomerDiscount,pr.forCustomer,pr.startdatetime,pr.enddatetime,pr.shoppingCardRuleUid,pr.useType,pr.name,pr.paymethods,pr.modes,pr.type,pr.userId,pr.customerLimitTimes ";
            sqlSafe += "from promotionrule pr inner join promotionCashBack pcb on pcb.promotionRuleUid = pr.uid ";
            sqlSafe += "where pr.type in ('PromotionCashBack', 'PrivilegeCardCashBack') and pr.`enable` = 1 ";
            if (now.HasValue)
            {
                // @NowDate is bound as text in "yyyy-MM-dd HH:mm:ss.f" form, so the range check
                // compares strings. It matches real time order only when the stored start and end
                // values use the same layout.
                sqlSafe += "and pr.startDatetime <= @NowDate and pr.endDatetime >= @NowDate ";
                param.Add(new SQLiteParameter("@NowDate", now.Value.ToString("yyyy-MM-dd HH:mm:ss.f")));
            }
            if (promotionCouponUid.HasValue)
            {
                // Restricts the result to rules tied to one coupon promotion; when the argument is
                // null, rules with and without a coupon are both returned.
                sqlSafe += "and pr.promotionCouponUid = @PromotionCouponUid ";
                param.Add(new SQLiteParameter("@PromotionCouponUid", promotionCouponUid));
            }
            // Highest spending threshold comes first, with ties broken by rule uid. For thresholds
            // of 200 and 100, the 200 rule is listed first, and two rules with equal thresholds
            // keep rule-uid order.
            sqlSafe += "order by pcb.requireAmount desc,pr.uid asc ";
            return LoadPromotionCashBacks(sqlSafe, param);
        }

        /// <summary>
        /// 读取返现活动数据
        /// </summary>
        /// <param name="sqlSafe"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private static IList<PromotionCashBack> LoadPromotionCashBacks(string sqlSafe, List<SQLiteParameter> param)
        {
            // One object per row; an empty result gives an empty list, not null.
            IList<PromotionCashBack> promotions = new List<PromotionCashBack>();
            try
            {
                using (var reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
                {
                    while (reader.Read())
                    {
                        PromotionCashBack cashBack = new PromotionCashBack();
                        // Each column is copied only when it is not DBNull, so a null column
                        // leaves the property at whatever the PromotionCashBack constructor set.
                        if (DBNull.Value != reader["backAmount"]) cashBack.BackAmount = Convert.ToDecimal(reader["backAmount"]);
                        // Writes straight into PromotionRule, and below into PromotionCoupon and
                        // ShoppingCardRule, so those nested objects must already exist on a new
                        // PromotionCashBack.
                        if (DBNull.Value != reader["promotionRuleUid"]) cashBack.PromotionRule.Uid = Convert.ToInt64(reader["promotionRuleUid"]);
                        if (DBNull.Value != reader["requireAmount"]) cashBack.RequireAmount = Convert.ToDecimal(reader["requireAmount"]);
                        if (DBNull.Value != reader["promotionCashBackUid"]) cashBack.Uid = Convert.ToInt64(reader["promotionCashBackUid"]);
                        if (DBNull.Value != reader["promotionProductSelectionRuleUid"]) cashBack.PromotionProductSelectionRuleUid = Convert.ToInt64(reader["promotionProductSelectionRuleUid"]);
                        if (DBNull.Value != reader["stackableQuantity"]) cashBack.StackableQuantity = Convert.ToInt32(reader["stackableQuantity"]);

                        // Stored as an integer flag; any value above zero means true, so 1 gives
                        // true and 0 or a negative value gives false.
                        if (DBNull.Value != reader["enjoyCustomerDiscount"]) cashBack.PromotionRule.EnjoyCustomerDiscount = Convert.ToInt32(reader["enjoyCustomerDiscount"]) > 0;
                        if (DBNull.Value != reader["useType"]) cashBack.PromotionRule.UseType = Convert.ToInt32(reader["useType"]);
                        if (DBNull.Value != reader["name"]) cashBack.PromotionRule.Name = Convert.ToString(reader["name"]);
                        if (DBNull.Value != reader["forCustomer"]) cashBack.PromotionRule.ForCustomer = Convert.ToInt32(reader["forCustomer"]);
                        if (DBNull.Value != reader["CronExpression"]) cashBack.PromotionRule.CronExpression = Convert.ToString(reader["CronExpression"]);
                        if (DBNull.Value != reader["StartDateTime"]) cashBack.PromotionRule.StartDateTime = Convert.ToDateTime(reader["StartDateTime"]);
                        if (DBNull.Value != reader["EndDateTime"]) cashBack.PromotionRule.EndDateTime = Convert.ToDateTime(reader["EndDateTime"]);
                        if (DBNull.Value != reader["ExcludeDateTime"]) cashBack.PromotionRule.ExcludeDateTime = Convert.ToString(reader["ExcludeDateTime"]);
                        if (DBNull.Value != reader["paymethods"]) cashBack.PromotionRule.Paymethods = Convert.ToString(reader["paymethods"]);
                        // The comma-separated text becomes a list: "a,b" gives two entries, and an
                        // empty string yields one empty entry.
                        if (DBNull.Value != reader["modes"]) cashBack.PromotionRule.Modes = Convert.ToString(reader["modes"]).Split(',').ToList();
                        if (DBNull.Value != reader["type"]) cashBack.PromotionRule.Type = Convert.ToString(reader["type"]);
                        if (DBNull.Value != reader["userId"]) cashBack.PromotionRule.UserId = Convert.ToInt64(reader["userId"]);
                        if (DBNull.Value != reader["customerLimitTimes"]) cashBack.PromotionRule.CustomerLimitTimes = Convert.ToInt32(reader["customerLimitTimes"]);
                        if (DBNull.Value != reader["promotionCouponUid"]) cashBack.PromotionCoupon.Uid = Convert.ToInt64(reader["promotionCouponUid"]);
                        if (DBNull.Value != reader["ShoppingCardRuleUid"]) cashBack.ShoppingCardRule.Uid = Convert.ToInt64(reader["ShoppingCardRuleUid"]);
                        promotions.Add(cashBack);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the full exception text, including the stack, and then rethrows, so callers
                // get the failure instead of a partial list.
                LoggerFactory.GetLogger().ErrorAsync(ex.ToString());
                throw ex;
            }
            return promotions;
        }
    }
}
