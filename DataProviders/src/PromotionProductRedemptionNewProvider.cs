/*
 * Loads product redemption groups for promotion rules of type PromotionProductRedemption, together
 * with their option packages. QueryPromotionProductRedemptionGroups builds a filtered query, and
 * LoadPromotionProductRedemptionGroups turns each joined rule and group row into a group object.
 * initPromotionProductRedemption then runs one second query over all loaded group uids and
 * attaches the packages that LoadPromotionProductRedemptionDetails builds, each collecting the
 * redemption product rows that point to it. The steps must run in this order, because the detail
 * query is built from the uids the first step returned.
 */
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
                // now is bound as formatted text down to tenths of a second.
                param.Add(new SQLiteParameter("@NowDate", now.Value.ToString("yyyy-MM-dd HH:mm:ss.f")));
            }
            if (promotionCouponUid != null)
            {
                sql += "and pr.promotionCouponUid = @PromotionCouponUid ";
                param.Add(new SQLiteParameter("@PromotionCouponUid", promotionCouponUid));
            }
            sql += "order by ppr.requireTotalAmount desc,pr.uid asc ";

            IList<PromotionProductRedemptionGroup> groups = LoadPromotionProductRedemptionGroups(sql, param, userId);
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
                        PromotionProductRedemptionGroup group = new PromotionProductRedemptionGroup();
                        // uid is read without a NULL check, so a NULL here throws and goes to the
                        // catch.
                        group.Uid = Convert.ToInt64(reader["uid"]);
                        if (DBNull.Value != reader["requireTotalAmount"]) group.RequireTotalAmount = Convert.ToDecimal(reader["requireTotalAmount"]);
                        if (DBNull.Value != reader["redemptionPrice"]) group.RedemptionPrice = Convert.ToDecimal(reader["redemptionPrice"]);
                        if (DBNull.Value != reader["promotionProductSelectionRuleUid"]) group.PromotionProductSelectionRuleUid = Convert.ToInt64(reader["promotionProductSelectionRuleUid"]);
                        if (DBNull.Value != reader["limitTimes"]) group.LimitTimes = Convert.ToInt32(reader["limitTimes"]);
                        // Only the stored value 1 means true; 0 or any other number gives false.
                        if (DBNull.Value != reader["isWholeMulti"]) group.IsWholeMulti = Convert.ToInt32(reader["isWholeMulti"]) == 1;

                        if (DBNull.Value != reader["promotionRuleUid"]) group.PromotionRule.Uid = Convert.ToInt64(reader["promotionRuleUid"]);
                        if (DBNull.Value != reader["useType"]) group.PromotionRule.UseType = Convert.ToInt32(reader["useType"]);
                        if (DBNull.Value != reader["enjoyCustomerDiscount"]) group.PromotionRule.EnjoyCustomerDiscount = Convert.ToInt32(reader["enjoyCustomerDiscount"]) == 1;
                        if (DBNull.Value != reader["forCustomer"]) group.PromotionRule.ForCustomer = Convert.ToInt32(reader["forCustomer"]);
                        if (DBNull.Value != reader["CronExpression"]) group.PromotionRule.CronExpression = Convert.ToString(reader["CronExpression"]);
                        if (DBNull.Value != reader["StartDateTime"]) group.PromotionRule.StartDateTime = Convert.ToDateTime(reader["StartDateTime"]);
                        if (DBNull.Value != reader["EndDateTime"]) group.PromotionRule.EndDateTime = Convert.ToDateTime(reader["EndDateTime"]);
                        if (DBNull.Value != reader["ExcludeDateTime"]) group.PromotionRule.ExcludeDateTime = Convert.ToString(reader["ExcludeDateTime"]);
                        if (DBNull.Value != reader["name"]) group.PromotionRule.Name = Convert.ToString(reader["name"]);
                        if (DBNull.Value != reader["paymethods"]) group.PromotionRule.Paymethods = Convert.ToString(reader["paymethods"]);
                        // Modes are stored comma separated, so a,b becomes the list [a, b]; there
                        // is no trimming, so in "a, b" the second item keeps its leading space.
                        if (DBNull.Value != reader["modes"]) group.PromotionRule.Modes = Convert.ToString(reader["modes"]).Split(',').ToList();
                        if (DBNull.Value != reader["type"]) group.PromotionRule.Type = Convert.ToString(reader["type"]);
                        if (DBNull.Value != reader["userId"]) group.PromotionRule.UserId = Convert.ToInt64(reader["userId"]);
                        if (DBNull.Value != reader["customerLimitTimes"]) group.PromotionRule.CustomerLimitTimes = Convert.ToInt32(reader["customerLimitTimes"]);

                        if (DBNull.Value != reader["promotionCouponUid"]) group.PromotionCoupon.Uid = Convert.ToInt64(reader["promotionCouponUid"]);
                        if (DBNull.Value != reader["ShoppingCardRuleUid"]) group.ShoppingCardRule.Uid = Convert.ToInt64(reader["ShoppingCardRuleUid"]);
                        groups.Add(group);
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
            // The early return is needed because, with no groups, the trimming below would cut the
            // opening bracket and leave an invalid in clause.
            if (groups.Count <= 0)
            {
                return;
            }
            string sql = "select pn.promotionProductRedemptionGroupUid, pn.uid,pn.productUid, pop.optionQuantity as packageOptionQuantity, pop.uid as packageUid ";
            sql += "from promotionproductredemptionnew pn inner join promotionoptionpackage pop on pn.promotionOptionPackageUid = pop.uid ";
            sql += "where pn.promotionProductRedemptionGroupUid in (";
            foreach (var group in groups)
            {
                // Group uids are long values written straight into the in list: for uids 5 and 9
                // the text ends as "in (5,9," and the next line drops the last comma to give "in
                // (5,9)".
                sql += group.Uid + ",";
            }
            sql = sql.Substring(0, sql.Length - 1);
            sql += ")";
            // The query has no parameters, so an empty parameter list is passed.
            var packagesByGroupUid = LoadPromotionProductRedemptionDetails(sql, new List<SQLiteParameter>(), userId);
            if (packagesByGroupUid.Count <= 0)
            {
                return;
            }
            foreach (var group in groups)
            {
                List<PromotionOptionPackage> packages;
                // Groups and map keys are matched by Uid, so each group gets the package list
                // built for its own uid.
                if (packagesByGroupUid.TryGetValue(group.Uid, out packages))
                {
                    group.PromotionOptionPackages = packages;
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
            // Groups rows into packages keyed by group uid. packagesByUid makes each package uid
            // produce one package object: the first row with a given uid creates it and adds it to
            // that row's group list, and later rows with the same uid only append their redemption
            // to it. A package uid that appears under two groups is therefore listed only in the
            // group of the first row that names it. Errors are logged with their message and
            // rethrown.
            Dictionary<long, List<PromotionOptionPackage>> promotionOptionPackageGroups = new Dictionary<long, List<PromotionOptionPackage>>();
            Dictionary<long, PromotionOptionPackage> packagesByUid = new Dictionary<long, PromotionOptionPackage>();
            try
            {
                PromotionOptionPackage package = null;
                PromotionProductRedemptionNew redemption = null;

                using (var reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
                {
                    while (reader.Read())
                    {
                        // 0 is also what a NULL packageUid column gives; only a positive uid takes
                        // the shared-package branch.
                        long packageUid = 0;
                        if (DBNull.Value != reader["packageUid"])
                        {
                            packageUid = Convert.ToInt64(reader["packageUid"]);
                        }
                        if (packageUid > 0)
                        {
                            if (!packagesByUid.TryGetValue(packageUid, out package))
                            {
                                package = new PromotionOptionPackage();
                                package.Uid = packageUid;
                                if (DBNull.Value != reader["packageOptionQuantity"])
                                {
                                    package.OptionQuantity = Convert.ToDecimal(reader["packageOptionQuantity"]);
                                }
                                packagesByUid[packageUid] = package;
                                long groupUid = Convert.ToInt64(reader["promotionProductRedemptionGroupUid"]);
                                List<PromotionOptionPackage> packages;
                                if (!promotionOptionPackageGroups.TryGetValue(groupUid, out packages))
                                {
                                    packages = new List<PromotionOptionPackage>();
                                    promotionOptionPackageGroups[groupUid] = packages;
                                }
                                packages.Add(package);
                            }
                        }
                        else
                        { //选项组
                            package = new PromotionOptionPackage();
                            package.Uid = packageUid;
                            package.OptionQuantity = 1;
                            // Each row without a positive package uid gets its own fresh package
                            // with OptionQuantity 1 and is never merged, so two such rows in one
                            // group make two packages.
                            long groupUid = Convert.ToInt64(reader["promotionComboGroupUid"]);
                            List<PromotionOptionPackage> packages;
                            if (!promotionOptionPackageGroups.TryGetValue(groupUid, out packages))
                            {
                                packages = new List<PromotionOptionPackage>();
                                promotionOptionPackageGroups[groupUid] = packages;
                            }
                            packages.Add(package);
                        }
                        // Every row adds exactly one redemption, carrying that row's uid and
                        // productUid, to the package chosen above.
                        redemption = new PromotionProductRedemptionNew();
                        redemption.PromotionOptionPackageUid = packageUid;
                        if (DBNull.Value != reader["uid"]) redemption.Uid = Convert.ToInt64(reader["uid"]);
                        if (DBNull.Value != reader["productUid"]) redemption.ProductUid = Convert.ToInt64(reader["productUid"]);
                        // package is always the object set in the branch above it, whether it was
                        // just created or found in the dictionary.
                        package.PromotionProductRedemptions.Add(redemption);
                    }
                }

            }
            catch (Exception e)
            {
                LoggerFactory.GetLogger().ErrorAsync("查询满额返现时出错" + e.Message);
                throw e;
            }
            // Groups with no detail rows have no key in the map.
            return promotionOptionPackageGroups;
        }
    }
}
