using cn.dalrerio.peltalin.checkout.domain;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using PeltaLin.Infrastructure.Data.Log;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;

namespace DataProviders
{
    /// <summary>
    /// Loads spend-and-redeem groups with their rule, coupon and shopping card ids, then adds the
    /// option packages and redeemable products for each group.
    /// </summary>
    class PromotionProductRedemptionNewProvider
    {
        /// <summary>
        /// 获取所有换购组
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="now"></param>
        /// <param name="promotionCouponUid"></param>
        /// <returns></returns>
        internal static IList<PromotionProductRedemptionGroup> QueryPromotionProductRedemptionGroups(int? userId, DateTime? now, long? promotionCouponUid)
        {
            var param = new List<SQLiteParameter>();
            var sql = "select ppr.requireTotalAmount, ppr.redemptionPrice, ppr.promotionRuleUid, ppr.uid, ppr.promotionProductSelectionRuleUid, ppr.limitTimes, ppr.isWholeMulti ";
            sql += ", pr.cronExpression,pr.excludeDateTime, pr.promotionCouponUid,pr.enjoyCustomerDiscount,pr.forCustomer,pr.startdatetime,pr.enddatetime,pr.shoppingCardRuleUid,pr.useType,pr.name,pr.paymethods,pr.modes,pr.type,pr.userId,pr.customerLimitTimes ";
            sql += "from promotionrule pr inner join promotionproductredemptiongroup ppr on pr.uid = ppr.promotionRuleUid ";

            sql += "where pr.type in ('PromotionProductRedemption') and pr.`enable` = 1 ";
            if (now != null)
            {
                sql += "and pr.startDatetime <= @NowDate and pr.endDatetime >= @NowDate ";
                // The date goes in as text, so the comparison is a string comparison; it only
                // works if the stored dates use the same yyyy-MM-dd HH:mm:ss layout.
                param.Add(new SQLiteParameter("@NowDate", now.Value.ToString("yyyy-MM-dd HH:mm:ss.f")));
            }
            if (promotionCouponUid != null)
            {
                sql += "and pr.promotionCouponUid = @PromotionCouponUid ";
                param.Add(new SQLiteParameter("@PromotionCouponUid", promotionCouponUid));
            }
            // Groups with the highest spend threshold come first, and ties are ordered by rule
            // uid.
            sql += "order by ppr.requireTotalAmount desc,pr.uid asc ";

            IList<PromotionProductRedemptionGroup> groups = LoadPromotionProductRedemptionGroups(sql, param, userId);
            // The packages are attached in place on the group objects returned by the load.
            initPromotionProductRedemption(userId, groups);
            return groups;
        }

        /// <summary>
        /// 根据sql read出换购组
        /// </summary>
        /// <param name="sqlSafe"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private static IList<PromotionProductRedemptionGroup> LoadPromotionProductRedemptionGroups(string sqlSafe
                    , List<SQLiteParameter> param, int? userId)
        {
            List<PromotionProductRedemptionGroup> groups = new List<PromotionProductRedemptionGroup>();
            try
            {
                using (var reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
                {
                    while (reader.Read())
                    {
                        PromotionProductRedemptionGroup obj = new PromotionProductRedemptionGroup();
                        obj.Uid = Convert.ToInt64(reader["uid"]);
                        if (DBNull.Value != reader["requireTotalAmount"]) obj.RequireTotalAmount = Convert.ToDecimal(reader["requireTotalAmount"]);
                        if (DBNull.Value != reader["redemptionPrice"]) obj.RedemptionPrice = Convert.ToDecimal(reader["redemptionPrice"]);
                        if (DBNull.Value != reader["promotionProductSelectionRuleUid"]) obj.PromotionProductSelectionRuleUid = Convert.ToInt64(reader["promotionProductSelectionRuleUid"]);
                        if (DBNull.Value != reader["limitTimes"]) obj.LimitTimes = Convert.ToInt32(reader["limitTimes"]);
                        // Only a stored value of 1 counts as true; any other number is read as
                        // false.
                        if (DBNull.Value != reader["isWholeMulti"]) obj.IsWholeMulti = Convert.ToInt32(reader["isWholeMulti"]) == 1;

                        if (DBNull.Value != reader["promotionRuleUid"]) obj.PromotionRule.Uid = Convert.ToInt64(reader["promotionRuleUid"]);
                        if (DBNull.Value != reader["useType"]) obj.PromotionRule.UseType = Convert.ToInt32(reader["useType"]);
                        if (DBNull.Value != reader["enjoyCustomerDiscount"]) obj.PromotionRule.EnjoyCustomerDiscount = Convert.ToInt32(reader["enjoyCustomerDiscount"]) == 1;
                        if (DBNull.Value != reader["forCustomer"]) obj.PromotionRule.ForCustomer = Convert.ToInt32(reader["forCustomer"]);
                        if (DBNull.Value != reader["CronExpression"]) obj.PromotionRule.CronExpression = Convert.ToString(reader["CronExpression"]);
                        if (DBNull.Value != reader["StartDateTime"]) obj.PromotionRule.StartDateTime = Convert.ToDateTime(reader["StartDateTime"]);
                        if (DBNull.Value != reader["EndDateTime"]) obj.PromotionRule.EndDateTime = Convert.ToDateTime(reader["EndDateTime"]);
                        if (DBNull.Value != reader["ExcludeDateTime"]) obj.PromotionRule.ExcludeDateTime = Convert.ToString(reader["ExcludeDateTime"]);
                        if (DBNull.Value != reader["name"]) obj.PromotionRule.Name = Convert.ToString(reader["name"]);
                        if (DBNull.Value != reader["paymethods"]) obj.PromotionRule.Paymethods = Convert.ToString(reader["paymethods"]);
                        // Modes are stored as one comma-separated text value; "a,b" becomes the
                        // list [a, b].
                        if (DBNull.Value != reader["modes"]) obj.PromotionRule.Modes = Convert.ToString(reader["modes"]).Split(',').ToList();
                        if (DBNull.Value != reader["type"]) obj.PromotionRule.Type = Convert.ToString(reader["type"]);
                        if (DBNull.Value != reader["userId"]) obj.PromotionRule.UserId = Convert.ToInt64(reader["userId"]);
                        if (DBNull.Value != reader["customerLimitTimes"]) obj.PromotionRule.CustomerLimitTimes = Convert.ToInt32(reader["customerLimitTimes"]);

                        if (DBNull.Value != reader["promotionCouponUid"]) obj.PromotionCoupon.Uid = Convert.ToInt64(reader["promotionCouponUid"]);
                        if (DBNull.Value != reader["ShoppingCardRuleUid"]) obj.ShoppingCardRule.Uid = Convert.ToInt64(reader["ShoppingCardRuleUid"]);
                        groups.Add(obj);
                    }
                }
            }
            catch (Exception e)
            {
                LoggerFactory.GetLogger().ErrorAsync("查询满额返现时出错" + e.Message);
                throw e;
            }
            return groups;
        }

        /// <summary>
        /// 查询满呗选项组详情
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="groups"></param>
        private static void initPromotionProductRedemption(int? userId, IList<PromotionProductRedemptionGroup> groups)
        {
            // Returning early on an empty list matters: with no uids, the IN clause would lose its
            // opening parenthesis to the Substring call below and become invalid SQL.
            if (groups.Count <= 0)
            {
                return;
            }
            string sql = "select pn.promotionProductRedemptionGroupUid, pn.uid,pn.productUid, pop.optionQuantity as packageOptionQuantity, pop.uid as packageUid ";
            sql += "from promotionproductredemptionnew pn inner join promotionoptionpackage pop on pn.promotionOptionPackageUid = pop.uid ";
            sql += "where pn.promotionProductRedemptionGroupUid in (";
            foreach (var promotionCombos in groups)
            {
                // The group uids are long values taken from the database, so they are joined
                // straight into the IN list instead of being passed as parameters.
                sql += promotionCombos.Uid + ",";
            }
            // Removes the trailing comma; for uids 5 and 7 the list ends as "in (5,7)".
            sql = sql.Substring(0, sql.Length - 1);
            sql += ")";
            var detailsGroup = LoadPromotionProductRedemptionDetails(sql, new List<SQLiteParameter>(), userId);
            if (detailsGroup.Count <= 0)
            {
                return;
            }
            foreach (var group in groups)
            {
                List<PromotionOptionPackage> opPackages;
                // Groups that have no detail rows keep their PromotionOptionPackages as they were.
                if (detailsGroup.TryGetValue(group.Uid, out opPackages))
                {
                    group.PromotionOptionPackages = opPackages;
                }
            }
        }

        /// <summary>
        /// 查询满呗选项组详情 根据sql
        /// </summary>
        /// <param name="sqlSafe"></param>
        /// <param name="param"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        private static Dictionary<long, List<PromotionOptionPackage>> LoadPromotionProductRedemptionDetails(string sqlSafe
                   , List<SQLiteParameter> param, int? userId)
        {
            // Packages are grouped by redemption group uid. The second dictionary ensures each
            // package uid is created once, so every row that shares a package adds its product to
            // the same object.
            Dictionary<long, List<PromotionOptionPackage>> promotionOptionPackageGroups = new Dictionary<long, List<PromotionOptionPackage>>();
            Dictionary<long, PromotionOptionPackage> promotionopackages = new Dictionary<long, PromotionOptionPackage>();
            try
            {
                PromotionOptionPackage opackage = null;
                PromotionProductRedemptionNew pprnew = null;

                using (var reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
                {
                    while (reader.Read())
                    {
                        long packageUid = 0;
                        if (DBNull.Value != reader["packageUid"])
                        {
                            packageUid = Convert.ToInt64(reader["packageUid"]);
                        }
                        // The inner join on promotionoptionpackage means a matched row normally
                        // has a package uid above 0; a uid of 0 or below falls to the
                        // single-option branch.
                        if (packageUid > 0)
                        {
                            // A package is added to its group's list only on its first row. If the
                            // same package uid showed up under a second group, it would not be
                            // listed there.
                            if (!promotionopackages.TryGetValue(packageUid, out opackage))
                            {
                                opackage = new PromotionOptionPackage();
                                opackage.Uid = packageUid;
                                if (DBNull.Value != reader["packageOptionQuantity"])
                                {
                                    opackage.OptionQuantity = Convert.ToDecimal(reader["packageOptionQuantity"]);
                                }
                                promotionopackages[packageUid] = opackage;
                                long groupUid = Convert.ToInt64(reader["promotionProductRedemptionGroupUid"]);
                                List<PromotionOptionPackage> packages;
                                if (!promotionOptionPackageGroups.TryGetValue(groupUid, out packages))
                                {
                                    packages = new List<PromotionOptionPackage>();
                                    promotionOptionPackageGroups[groupUid] = packages;
                                }
                                packages.Add(opackage);
                            }
                        }
                        else
                        { //选项组
                            opackage = new PromotionOptionPackage();
                            opackage.Uid = packageUid;
                            // A row with no package is treated as a one-item choice of quantity 1,
                            // and a new package object is made for every such row.
                            opackage.OptionQuantity = 1;
                            // This query never selects the column promotionComboGroupUid, so
                            // reaching this branch would throw on this read.
                            long groupUid = Convert.ToInt64(reader["promotionComboGroupUid"]);
                            List<PromotionOptionPackage> packages;
                            if (!promotionOptionPackageGroups.TryGetValue(groupUid, out packages))
                            {
                                packages = new List<PromotionOptionPackage>();
                                promotionOptionPackageGroups[groupUid] = packages;
                            }
                            packages.Add(opackage);
                        }
                        pprnew = new PromotionProductRedemptionNew();
                        pprnew.PromotionOptionPackageUid = packageUid;
                        if (DBNull.Value != reader["uid"]) pprnew.Uid = Convert.ToInt64(reader["uid"]);
                        if (DBNull.Value != reader["productUid"]) pprnew.ProductUid = Convert.ToInt64(reader["productUid"]);
                        // opackage is always the object set in the branch above it, whether it was
                        // just created or found in the dictionary.
                        opackage.PromotionProductRedemptions.Add(pprnew);
                    }
                }

            }
            catch (Exception e)
            {
                LoggerFactory.GetLogger().ErrorAsync("查询满额返现时出错" + e.Message);
                throw e;
            }
            return promotionOptionPackageGroups;
        }
    }
}
