/*
 * Reads enabled second-product-half-price promotions from SQLite and builds one group per
 * half-price group row. Each group holds its promotion rule, coupon and shopping card data plus
 * the list of its products. QueryPromotionSecondProductHalfPriceGroup builds the SQL with optional
 * time and coupon filters and passes it to LoadPromotionSecondProductHalfPriceGroups. The loader
 * keys groups by group uid rather than rule uid, so one rule can produce several groups, and a
 * dictionary beside the result list lets a group's rows join it wherever they appear. Failures are
 * logged and rethrown.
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
    class PromotionSecondProductHalfPriceGroupProvider
    {
        /// <summary>
        /// 查询第二件拆半促销规则，目前最多只能拆分成2份
        /// </summary>
        /// <param name="userId">用户编号</param>
        /// <param name="now">现在的时间</param>
        /// <param name="promotionCouponUid">优惠券的编号，优惠券可选</param>
        /// <returns></returns>
        internal static IList<PromotionSecondProductHalfPriceGroup> QueryPromotionSecondProductHalfPriceGroup(int? userId, DateTime? now, long? promotionCouponUid)
        {
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            string sqlSafe = "select pspg.promotionRuleUid, pspg.uid as promotionSecondProductHalfPriceGroupUid, pspg.secondProductDiscount, pspg.LimitSameProduct, pspg.promotionProductSelectionRuleUid, psp.productUid ";
            sqlSafe += ",pr.cronExpression,pr.excludeDateTime,pr.maxDiscountableQuantity, pr.promotionCouponUid,pr.forCustomer,pr.startdatetime,pr.enddatetime,pr.shoppingCardRuleUid,pr.enjoyCustomerDiscount,pr.useType,pr.name,pr.paymethods,pr.modes,pr.type,pr.userId,pr.customerLimitTimes ";
            // The left join keeps a group that has no products as a single row whose productUid is
            // NULL, while each product of a group adds another row repeating the group and rule
            // columns.
            sqlSafe += "from promotionrule pr inner join promotionsecondproducthalfpricegroup pspg on pspg.promotionRuleUid = pr.uid left join promotionsecondproducthalfprice psp on psp.groupUid = pspg.uid ";
            sqlSafe += "where pr.type in ('PromotionSecondProductHalfPrice') and pr.`enable` = 1 ";
            if (now != null)
            {
                // Both bounds are inclusive, and a null now reads rules regardless of their time
                // window.
                sqlSafe += "and pr.startDatetime <= @NowDate and pr.endDatetime >= @NowDate ";
                paras.Add(new SQLiteParameter("@NowDate", now.Value.ToString("yyyy-MM-dd HH:mm:ss.f")));
            }
            if (promotionCouponUid != null)
            {
                // With a coupon uid, only rules tied to that coupon are read; without one, no
                // coupon filter applies.
                sqlSafe += "and pr.promotionCouponUid = @PromotionCouponUid ";
                paras.Add(new SQLiteParameter("@PromotionCouponUid", promotionCouponUid));
            }
            // Rows are ordered only by rule uid, so rows of different groups under the same rule
            // may interleave; the loader's dictionary lookup does not need them to be adjacent.
            sqlSafe += "order by pr.uid asc ";
            return LoadPromotionSecondProductHalfPriceGroups(sqlSafe, paras);
        }

        private static IList<PromotionSecondProductHalfPriceGroup> LoadPromotionSecondProductHalfPriceGroups(string sqlSafe, List<SQLiteParameter> param)
        {
            IList<PromotionSecondProductHalfPriceGroup> groups = new List<PromotionSecondProductHalfPriceGroup>();
            // Keyed by group uid; groups keeps first-seen order, and groupDic finds a group again
            // for its later rows.
            IDictionary<long?, PromotionSecondProductHalfPriceGroup> groupDic = new Dictionary<long?, PromotionSecondProductHalfPriceGroup>();
            try
            {
                using (DBThreadDataReader reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
                {
                    while (reader.Read())
                    {
                        long groupUid = Convert.ToInt64(reader["promotionSecondProductHalfPriceGroupUid"]);
                        PromotionSecondProductHalfPriceGroup group = null;

                        // Trace: rows (rule 7, group 11, product 100), (rule 7, group 12, NULL),
                        // (rule 7, group 11, product 101) give groups [11 with products 100 and
                        // 101, 12 with no products].
                        if (!groupDic.TryGetValue(groupUid, out group))
                        {
                            group = new PromotionSecondProductHalfPriceGroup();
                            group.Uid = groupUid;
                            // secondProductDiscount is read without a NULL check, so a NULL there
                            // makes Convert.ToDecimal throw and the whole query fails through the
                            // catch.
                            group.SecondProductDiscount = Convert.ToDecimal(reader["secondProductDiscount"]);
                            //促销规则信息
                            if (!System.DBNull.Value.Equals(reader["maxDiscountableQuantity"]))
                                group.PromotionRuleMaxDiscountableQuantity = Convert.ToDecimal(reader["maxDiscountableQuantity"]);

                            if (!System.DBNull.Value.Equals(reader["LimitSameProduct"]))
                                group.LimitSameProduct = Convert.ToInt32(reader["LimitSameProduct"]);

                            if (!System.DBNull.Value.Equals(reader["promotionProductSelectionRuleUid"]))
                                group.PromotionProductSelectionRuleUid = Convert.ToInt64(reader["promotionProductSelectionRuleUid"]);

                            group.PromotionRule.Uid = Convert.ToInt64(reader["promotionRuleUid"]);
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

                            if (!System.DBNull.Value.Equals(reader["enjoyCustomerDiscount"]))
                                group.PromotionRule.EnjoyCustomerDiscount = (Convert.ToInt32(reader["enjoyCustomerDiscount"]) == 1);

                            if (!System.DBNull.Value.Equals(reader["name"]))
                                group.PromotionRule.Name = Convert.ToString(reader["name"]);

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

                            if (!System.DBNull.Value.Equals(reader["promotionCouponUid"]))
                                group.PromotionCoupon.Uid = Convert.ToInt64(reader["promotionCouponUid"]);

                            if (!System.DBNull.Value.Equals(reader["ShoppingCardRuleUid"]))
                                group.ShoppingCardRule.Uid = Convert.ToInt64(reader["ShoppingCardRuleUid"]);
                            // The product list is created here, once per group, so a group whose
                            // only row has a NULL product still returns an empty list rather than
                            // null.
                            group.PromotionSecondProductHalfPrices = new List<PromotionSecondProductHalfPrice>();
                            groupDic.Add(groupUid, group);
                            groups.Add(group);
                        }

                        if (!System.DBNull.Value.Equals(reader["productUid"]))//断首行数据中没数据的情况：中间插入，空首行,
                        {
                            PromotionSecondProductHalfPrice halfPriceProduct = new PromotionSecondProductHalfPrice();
                            halfPriceProduct.ProductUid = Convert.ToInt64(reader["productUid"]);

                            group.PromotionSecondProductHalfPrices.Add(halfPriceProduct);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                LoggerFactory.GetLogger().ErrorAsync(ex.Message);
                throw ex;
            }
            // Reached only when reading succeeded; an empty result gives an empty list.
            return groups;
        }
    }
}
