/*
 * Loads combo promotions in two queries. QueryPromotionComboGroup selects enabled PromotionCombo
 * rules joined to their combo groups, with optional date and coupon filters, and
 * LoadPromotionComboGroup maps each row to a PromotionComboGroup. initPromotionCombo then runs one
 * second query for the combo lines of all loaded groups. LoadPromotionCombo gathers those lines
 * into option packages keyed by group uid, and these are attached to the matching groups. The
 * second query is built from the group uids returned by the first, so the steps must run in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeltaLin.Persistence.Sync;
using cn.dalrerio.peltalin.checkout.domain;
using PeltaLin.Infrastructure.Data.Log;
using System.Data.SQLite;

namespace DataProviders
{
    /// <summary>
    /// 套餐活动数据
    /// </summary>
    class PromotionComboProvider
    {
        internal static IList<PromotionComboGroup> QueryPromotionComboGroup(int? userId, DateTime? now, long? promotionCouponUid)
        {
            var param = new List<SQLiteParameter>();
            string sqlSafe = "select pcg.promotionRuleUid, pcg.uid as promotionComboGroupUid, pcg.comboPrice, pcg.comboName, pcg.thirdPartySkuCode, pcg.couponUsageNum ";
            sqlSafe += ", pr.cronExpression,pr.excludeDateTime, pr.promotionCouponUid, pr.forCustomer,pr.startdatetime,pr.enddatetime,pr.shoppingCardRuleUid,pr.useType,pr.name,pr.paymethods,pr.modes,pr.type,pr.userId,pr.customerLimitTimes ";
            sqlSafe += "from promotionrule pr inner join promotionComboGroup pcg on pr.uid = pcg.promotionRuleUid ";
            sqlSafe += "where pr.type in ('PromotionCombo') and pr.`enable` = 1 ";
            
            if (now.HasValue)
            {
                sqlSafe += "and pr.startDatetime <= @NowDate and pr.endDatetime >= @NowDate ";
                // Bound as text in "yyyy-MM-dd HH:mm:ss.f" form, so start and end are compared as
                // strings. The check matches real time order only when the stored values share
                // that layout.
                param.Add(new SQLiteParameter("@NowDate", now.Value.ToString("yyyy-MM-dd HH:mm:ss.f")));
            }
            if (promotionCouponUid.HasValue)
            {
                sqlSafe += "and pr.promotionCouponUid = @PromotionCouponUid ";
                param.Add(new SQLiteParameter("@PromotionCouponUid", promotionCouponUid));
            }

            // Most expensive combo comes first, with ties broken by rule uid.
            sqlSafe += "order by pcg.comboPrice desc,pr.uid asc ";
            
            var groups = LoadPromotionComboGroup(sqlSafe, param, userId);
            // Fills PromotionOptionPackages on the same group objects, in place, before they are
            // returned.
            initPromotionCombo(userId, groups);
            
            return groups;
        }


        private static IList<PromotionComboGroup> LoadPromotionComboGroup(string sqlSafe, List<SQLiteParameter> param, int? userId)
        {
            var groups = new List<PromotionComboGroup>();
            try
            {
                using (var reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
                {
                    while (reader.Read())
                    {
                        var group = new PromotionComboGroup();
                        // Unlike the other columns, the group uid is converted without a DBNull
                        // check. It is the key initPromotionCombo later uses to match packages
                        // back to this group.
                        group.Uid = Convert.ToInt64(reader["promotionComboGroupUid"]);

                        // The remaining columns are copied only when not DBNull, so nulls leave
                        // constructor defaults. PromotionRule, PromotionCoupon and
                        // ShoppingCardRule are written into directly, so they must exist on a new
                        // group.
                        if (DBNull.Value != reader["comboPrice"])
                            group.ComboPrice = Convert.ToDecimal(reader["comboPrice"]);
                        if (DBNull.Value != reader["comboName"])
                            group.ComboName = reader["comboName"].ToString();
                        if (DBNull.Value != reader["thirdPartySkuCode"])
                            group.ThirdPartySkuCode = reader["thirdPartySkuCode"].ToString();
                        if (DBNull.Value != reader["couponUsageNum"])
                            group.CouponUsageNum = Convert.ToInt32(reader["couponUsageNum"]);
                        if (DBNull.Value != reader["promotionRuleUid"])
                            group.PromotionRule.Uid = Convert.ToInt64(reader["promotionRuleUid"]);
                        if (DBNull.Value != reader["useType"])
                            group.PromotionRule.UseType = Convert.ToInt32(reader["useType"]);
                        if (DBNull.Value != reader["CronExpression"]) group.PromotionRule.CronExpression = Convert.ToString(reader["CronExpression"]);
                        if (DBNull.Value != reader["StartDateTime"]) group.PromotionRule.StartDateTime = Convert.ToDateTime(reader["StartDateTime"]);
                        if (DBNull.Value != reader["EndDateTime"]) group.PromotionRule.EndDateTime = Convert.ToDateTime(reader["EndDateTime"]);
                        if (DBNull.Value != reader["ExcludeDateTime"]) group.PromotionRule.ExcludeDateTime = Convert.ToString(reader["ExcludeDateTime"]);
                        if (DBNull.Value != reader["forCustomer"]) group.PromotionRule.ForCustomer = Convert.ToInt32(reader["forCustomer"]);
                        if (DBNull.Value != reader["name"]) group.PromotionRule.Name = Convert.ToString(reader["name"]);
                        if (DBNull.Value != reader["paymethods"]) group.PromotionRule.Paymethods = Convert.ToString(reader["paymethods"]);
                        // Comma-separated modes become a list; for example, "a,b" gives two
                        // entries.
                        if (DBNull.Value != reader["modes"]) group.PromotionRule.Modes = Convert.ToString(reader["modes"]).Split(',').ToList();
                        if (DBNull.Value != reader["type"]) group.PromotionRule.Type = Convert.ToString(reader["type"]);
                        if (DBNull.Value != reader["userId"]) group.PromotionRule.UserId = Convert.ToInt64(reader["userId"]);
                        if (DBNull.Value != reader["customerLimitTimes"]) group.PromotionRule.CustomerLimitTimes = Convert.ToInt32(reader["customerLimitTimes"]);
                        if (DBNull.Value != reader["promotionCouponUid"]) group.PromotionCoupon.Uid = Convert.ToInt64(reader["promotionCouponUid"]);
                        if (DBNull.Value != reader["ShoppingCardRuleUid"]) group.ShoppingCardRule.Uid = Convert.ToInt64(reader["ShoppingCardRuleUid"]);
                        groups.Add(group);
                    }
                }

                return groups;
            }
            catch (Exception ex)
            {
                // Only the message is logged before the exception is rethrown to the caller.
                LoggerFactory.GetLogger().ErrorAsync(ex.Message);
                throw ex;
            }
        }

        private static void initPromotionCombo(int? userId, IList<PromotionComboGroup> groups)
        {
            // The early return keeps the IN list from being empty. With no groups, trimming the
            // last character below would remove the opening parenthesis and leave invalid SQL.
            if(groups.Count <= 0)
            {
                return;
            }
            string sqlSafe = "select pc.promotionComboGroupUid, pc.productUid, pc.productQuantity, pc.additionMoney, pop.optionQuantity as packageOptionQuantity, pop.uid as packageUid ";
            sqlSafe += "from promotioncombo pc left join promotionoptionpackage pop on pc.promotionOptionPackageUid = pop.uid ";
            sqlSafe += "where pc.promotionComboGroupUid in (";
            foreach(var item in groups)
            {
                // Group uids are longs, so they are written into the SQL text directly instead of
                // being passed as parameters.
                sqlSafe += item.Uid + ","; 
            }
            // Drops the trailing comma; for groups 5 and 9 the clause becomes "in (5,9", and the
            // next line closes it.
            sqlSafe = sqlSafe.Substring(0, sqlSafe.Length - 1);
            // Rows arrive in package order, so packages are added to each group's list in that
            // order. Lines without a package have a null packageOrder, and because SQLite sorts
            // nulls first in ascending order, they come before packaged lines.
            sqlSafe += ") order by pop.packageOrder asc";

            var packagesByGroupUid = LoadPromotionCombo(sqlSafe, new List<SQLiteParameter>(), userId);
            // When no lines are found, every group keeps the package list it was constructed with;
            // the same holds below for any group missing from the map.
            if(packagesByGroupUid.Count <= 0)
            {
                return;
            }

            foreach(var group in groups)
            {
                List<PromotionOptionPackage> packageList;
                if(packagesByGroupUid.TryGetValue(group.Uid, out packageList))
                {
                    group.PromotionOptionPackages = packageList;
                }
            }
        }

        /// <summary>
        /// Returns a map from combo group uid to its option packages. Each row is one product line,
        /// placed into an existing package or a new one.
        /// </summary>
        private static Dictionary<long, List<PromotionOptionPackage>> LoadPromotionCombo(string sqlSafe, List<SQLiteParameter> param, int? userId)
        {
            var promotionOptionDict = new Dictionary<long, List<PromotionOptionPackage>>();
            // Indexed by package uid alone, across all groups. A package is created once and
            // listed under the group of the first row that names it; later rows with the same uid
            // only add their product line to it.
            var packagesByUid = new Dictionary<long, PromotionOptionPackage>();
            try
            {
                using (var reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
                {
                    while (reader.Read())
                    {
                        // Stays 0 when the left join found no package, meaning the line belongs to
                        // no option package.
                        long packageUid = 0;
                        if (DBNull.Value != reader["packageUid"])
                        {
                            packageUid = Convert.ToInt64(reader["packageUid"]);
                        }
                        PromotionOptionPackage package = null;
                        // A positive uid reuses or creates a shared package. Otherwise, in the
                        // else branch, each row gets its own package with uid 0 and OptionQuantity
                        // 1, so a line outside any package becomes a separate one-product package
                        // in its group and is never merged with another.
                        if (packageUid > 0)
                        {
                            // For example, rows (group 5, package 7, product 100) and (group 5,
                            // package 7, product 101) give group 5 a single package 7 that holds
                            // both products.
                            if (!packagesByUid.TryGetValue(packageUid, out package))
                            {
                                package = new PromotionOptionPackage();
                                package.Uid = packageUid;
                                if (DBNull.Value != reader["packageOptionQuantity"])
                                {
                                    package.OptionQuantity = Convert.ToDecimal(reader["packageOptionQuantity"]);
                                }
                                packagesByUid[packageUid] = package;

                                long comboGroupUid = Convert.ToInt64(reader["promotionComboGroupUid"]);
                                List<PromotionOptionPackage> groupPackages;
                                if (!promotionOptionDict.TryGetValue(comboGroupUid, out groupPackages))
                                {
                                    groupPackages = new List<PromotionOptionPackage>();
                                    promotionOptionDict[comboGroupUid] = groupPackages;
                                }
                                groupPackages.Add(package);
                                
                            }
                        }
                        else
                        {
                            package = new PromotionOptionPackage();
                            package.Uid = packageUid;
                            package.OptionQuantity = 1;
                            long comboGroupUid = Convert.ToInt64(reader["promotionComboGroupUid"]);
                            List<PromotionOptionPackage> groupPackages;
                            if (!promotionOptionDict.TryGetValue(comboGroupUid, out groupPackages))
                            {
                                groupPackages = new List<PromotionOptionPackage>();
                                promotionOptionDict[comboGroupUid] = groupPackages;
                            }
                            groupPackages.Add(package);
                        }
                        
                        // Every row, packaged or not, adds one PromotionCombo to the package
                        // chosen above, so package.PromotionCombos must already exist on a new
                        // package.
                        PromotionCombo combo = new PromotionCombo();
                        combo.PromotionOptionPackageUid = packageUid;
                        if (DBNull.Value != reader["productUid"]) combo.ProductUid = Convert.ToInt64(reader["productUid"]);
                        if (DBNull.Value != reader["productQuantity"]) combo.ProductQuantity = Convert.ToDecimal(reader["productQuantity"]);
                        if (DBNull.Value != reader["additionMoney"]) combo.AdditionMoney = Convert.ToDecimal(reader["additionMoney"]);

                        package.PromotionCombos.Add(combo);

                    }
                }
                return promotionOptionDict;
            }
            catch (Exception ex)
            {
                LoggerFactory.GetLogger().ErrorAsync(ex.Message);
                // Logs only the message and rethrows, so a failed read reaches
                // QueryPromotionComboGroup's caller before any packages are attached to the
                // groups.
                throw ex;
            }
        }
    }
}
