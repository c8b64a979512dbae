/*
 * Reads promotion coupons from the SQLite store, each joined to its promotion rule, and turns
 * every result row into a PromotionCoupon. QueryPromotionCoupon builds the SQL text and its
 * parameter list from the optional filters, then passes both to LoadPromotionCoupons.
 * LoadPromotionCoupons runs the reader and copies the non-null columns onto new objects. The inner
 * join drops a coupon that has no matching rule row, and a coupon matched by several rules yields
 * one object per rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cn.dalrerio.peltalin.checkout.domain;
using System.Data.SQLite;
using PeltaLin.Infrastructure.Data.Log;
using PeltaLin.Infrastructure.Data;

namespace DataProviders
{
    class PromotionCouponProvider
    {
        /// <summary>
        /// 查询优惠券
        /// </summary>
        /// <param name="now">指定日期</param>
        internal static IList<PromotionCoupon> QueryPromotionCoupon(int? userId, DateTime? now, long? uid)
        {
            // The parameters are collected alongside the SQL text, so each optional filter adds
            // its clause and its bound value together. The list stays empty when no filter is
            // given.
            List<SQLiteParameter> param = new List<SQLiteParameter>();

            // The selected column names are the keys that LoadPromotionCoupons reads by name, so a
            // column renamed or removed here must be changed there as well.
            string sqlSafe = "select pc.uid,pc.codeLength,pc.name,pc.startDate,pc.endDate,pc.avaliableBeginTime,pc.avaliableEndTime,pc.description,pc.avaliableQuantity,pc.couponTemplate,pc.canUseJustInTime,pc.printingRequireAmount,pc.requiredAmount,pc.printable,pc.enable,pc.printingRequireCustomer,pc.usageLimitAmountType,pc.usageLimitAmount,pc.countAmountInUse,pc.couponIncomeValue ";
            // The rule columns get a promotionRule prefix so the rule's uid and name stay apart
            // from the coupon's own uid and name in the same result row.
            sqlSafe += ",pr.uid as promotionRuleUid,pr.useType as promotionRuleUseType,pr.name as promotionRuleName,pr.type as promotionRuleType ";
            sqlSafe += "from promotionCoupon pc inner join promotionrule pr on pc.uid = pr.promotionCouponUid ";
            // The always-true condition lets every optional filter below begin with "and",
            // whatever filters came before it.
            sqlSafe += "where 1=1 ";

            // Only the date text is bound, so the time of day in now plays no part: 15:30 and
            // 00:01 on the same day produce the same "yyyy-MM-dd" value.
            if (now.HasValue)
            {
                sqlSafe += "and pc.endDate >= @NowDate ";
                param.Add(new SQLiteParameter("@NowDate", now.Value.ToString("yyyy-MM-dd")));
            }

            // This narrows the result to one coupon uid, but the join can still return several
            // rows for it, one per rule.
            if (uid.HasValue)
            {
                sqlSafe += "and pc.uid = @Uid ";
                param.Add(new SQLiteParameter("@Uid", uid));
            }

            // Coupons that expire soonest come first, and ties on endDate are broken by rule uid.
            sqlSafe += "order by pc.endDate asc,pr.uid asc ";

            return LoadPromotionCoupons(sqlSafe, param);
        }

        private static IList<PromotionCoupon> LoadPromotionCoupons(string sqlSafe, List<SQLiteParameter> param)
        {
            IList<PromotionCoupon> promotionCoupons = new List<PromotionCoupon>();

            try
            {
                // The using block releases the reader even when a conversion below throws, and the
                // exception then reaches the catch.
                using (PeltaLin.Domain.Objects.DBThreadDataReader reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
                {

                    while (reader.Read())
                    {
                        PromotionCoupon promotionCoupon = new PromotionCoupon();

                        // Each column is copied only when it is not DBNull, so a NULL leaves the
                        // property at the value the new PromotionCoupon starts with. The two
                        // availability columns keep only the time of day: a stored value with time
                        // 09:30 becomes a TimeSpan of 9 h 30 min, whatever its date part.
                        if (DBNull.Value != reader["avaliableBeginTime"])
                            promotionCoupon.AvaliableBeginTime = Convert.ToDateTime(reader["avaliableBeginTime"]).TimeOfDay;
                        if (DBNull.Value != reader["avaliableEndTime"])
                            promotionCoupon.AvaliableEndTime = Convert.ToDateTime(reader["avaliableEndTime"]).TimeOfDay;
                        if (DBNull.Value != reader["avaliableQuantity"])
                            promotionCoupon.AvaliableQuantity = Convert.ToInt32(reader["avaliableQuantity"]);
                        if (DBNull.Value != reader["codeLength"])
                            promotionCoupon.CodeLength = Convert.ToInt32(reader["codeLength"]);
                        if (DBNull.Value != reader["couponTemplate"])
                            promotionCoupon.CouponTemplate = Convert.ToString(reader["couponTemplate"]);
                        if (DBNull.Value != reader["description"])
                            promotionCoupon.Description = Convert.ToString(reader["description"]);
                        if (DBNull.Value != reader["endDate"])
                            promotionCoupon.EndDate = Convert.ToDateTime(reader["endDate"]);
                        if (DBNull.Value != reader["name"])
                            promotionCoupon.Name = Convert.ToString(reader["name"]);
                        if (DBNull.Value != reader["startDate"])
                            promotionCoupon.StartDate = Convert.ToDateTime(reader["startDate"]);
                        if (DBNull.Value != reader["Uid"])
                            promotionCoupon.Uid = Convert.ToInt64(reader["Uid"]);
                        // Flag-like columns such as canUseJustInTime, printable and enable stay
                        // integers here and are not turned into booleans.
                        if (DBNull.Value != reader["canUseJustInTime"])
                            promotionCoupon.CanUseJustInTime = Convert.ToInt32(reader["canUseJustInTime"]);
                        if (DBNull.Value != reader["printingRequireAmount"])
                            promotionCoupon.PrintingRequireAmount = Convert.ToInt32(reader["printingRequireAmount"]);
                        if (DBNull.Value != reader["requiredAmount"])
                            promotionCoupon.RequiredAmount = Convert.ToDecimal(reader["requiredAmount"]);
                        if (DBNull.Value != reader["printable"])
                            promotionCoupon.Printable = Convert.ToInt32(reader["printable"]);
                        if (DBNull.Value != reader["enable"])
                            promotionCoupon.Enable = Convert.ToInt32(reader["enable"]);
                        if (DBNull.Value != reader["printingRequireCustomer"])
                            promotionCoupon.PrintingRequireCustomer = Convert.ToInt32(reader["printingRequireCustomer"]);
                        if (DBNull.Value != reader["usageLimitAmountType"])
                            promotionCoupon.UsageLimitAmountType = Convert.ToInt32(reader["usageLimitAmountType"]);
                        if (DBNull.Value != reader["usageLimitAmount"])
                            promotionCoupon.UsageLimitAmount = Convert.ToDecimal(reader["usageLimitAmount"]);
                        if (DBNull.Value != reader["countAmountInUse"])
                            promotionCoupon.CountAmountInUse = Convert.ToInt32(reader["countAmountInUse"]);
                        if (DBNull.Value != reader["couponIncomeValue"])
                            promotionCoupon.CouponIncomeValue = Convert.ToDecimal(reader["couponIncomeValue"]);

                        // The rule fields are written onto the PromotionRule object the coupon
                        // exposes, using the aliased column names from the select.
                        if (DBNull.Value != reader["promotionRuleUid"])
                            promotionCoupon.PromotionRule.Uid = Convert.ToInt64(reader["promotionRuleUid"]);
                        if (DBNull.Value != reader["promotionRuleType"])
                            promotionCoupon.PromotionRule.Type = Convert.ToString(reader["promotionRuleType"]);
                        if (DBNull.Value != reader["promotionRuleName"])
                            promotionCoupon.PromotionRule.Name = Convert.ToString(reader["promotionRuleName"]);
                        if (DBNull.Value != reader["promotionRuleUseType"])
                            promotionCoupon.PromotionRule.UseType = Convert.ToInt32(reader["promotionRuleUseType"]);


                        promotionCoupons.Add(promotionCoupon);
                    }
                }

                return promotionCoupons;
            }
            catch (Exception ex)
            {
                // The message is logged and the same exception is rethrown, so callers see the
                // failure and never receive a partly filled list.
                LoggerFactory.GetLogger().ErrorAsync("查询优惠券时出错" + ex.Message);
                throw ex;
            }
        }
    }
}
