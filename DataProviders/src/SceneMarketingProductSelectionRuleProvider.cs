/*
 * Loads the scene marketing rules that are enabled and whose start and end times contain a given
 * moment, then attaches their product selection items. getSceneMarketingRules reads the whole rule
 * query into new SceneMarketingRule objects first. Only then does it call
 * getSceneMarketingProductSelectionRuleItems, which reads the entire item table. Items are matched
 * to rules in memory by comparing each item's rule uid with each rule's Uid. Both reads log the
 * exception message and rethrow, so a failure in either returns no list at all.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using PeltaLin.Domain.Objects;
using PeltaLin.Infrastructure.Data.Log;
using PeltaLin.Persistence;  
using PeltaLin.Infrastructure;
using DataProviders;
using cn.dalrerio.peltalin.checkout.domain;

namespace DataProviders
{
    class SceneMarketingProductSelectionRuleProvider
    {
        /// <summary>
        /// Returns an empty list when no rule is active at now; rules keep the row order the query
        /// yields, since the SQL has no ORDER BY.
        /// </summary>
        public static IList<SceneMarketingRule> getSceneMarketingRules(DateTime now)
        {
            IList<SceneMarketingRule> results = new List<SceneMarketingRule>();

            string sql = "select * from scenemarketingrule r where r.enable = 1 and r.startdatetime <= @NowTime and r.enddatetime >= @NowTime ";
            // The moment is formatted as text with one fractional digit, which .NET truncates
            // rather than rounds, so 14:05:09.37 becomes 14:05:09.3; the same value bounds both
            // ends, so both the start and the end are inclusive.
            string strNow = now.ToString("yyyy-MM-dd HH:mm:ss.f");

            SQLiteParameter[] param = { new SQLiteParameter("@NowTime", strNow) };

            try
            {
                using (DBThreadDataReader reader = DBHelper.GetReader(sql, param))
                {
                    while (reader.Read())
                    {
                        SceneMarketingRule rule = new SceneMarketingRule();

                        rule.CronExpression = Convert.ToString(reader["cronExpression"]);
                        rule.ExcludeDateTime = Convert.ToString(reader["excludeDateTime"]);
                        // uid and userId are converted without a NULL check, so a NULL in either
                        // makes Convert throw and the whole load fails through the catch below.
                        rule.Uid = Convert.ToInt64(reader["uid"]);
                        rule.UserId = Convert.ToInt32(reader["userId"]);

                        // The three nullable columns are copied only when present; otherwise the
                        // property keeps the value the new object starts with.
                        if (DBNull.Value != reader["isIncludeAll"])
                            rule.IsIncludeAll = Convert.ToInt32(reader["isIncludeAll"]);
                        if (DBNull.Value != reader["couponNotAllow"])
                            rule.CouponNotAllow = Convert.ToInt32(reader["couponNotAllow"]);
                        if (DBNull.Value != reader["payMethodCode"])
                            rule.PayMethodCode = Convert.ToString(reader["payMethodCode"]);

                        results.Add(rule);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerFactory.GetLogger().ErrorAsync(ex.Message);
                // A bare throw keeps the original stack trace, and no partial list reaches the
                // caller.
                throw;
            }

            // Items are loaded for all rules, not just the active ones; an item whose rule uid
            // matches no active rule is simply never attached.
            IList<SceneMarketingProductSelectionRuleItem> productSelectionRuleItems = getSceneMarketingProductSelectionRuleItems(now);

            foreach(SceneMarketingProductSelectionRuleItem item in productSelectionRuleItems)
            {
                // Every item is compared with every rule, so 4 rules and 25 items cost 100
                // comparisons; Add is called directly, so each rule's item collection must already
                // exist when the rule is constructed.
                foreach(SceneMarketingRule rule in results)
                {
                    if(item.PromotionProductSelectionRuleUid == rule.Uid)
                    {
                        rule.SceneMarketingProductSelectionRuleItems.Add(item);
                    }
                }
            }

            return results;
        }

        private static IList<SceneMarketingProductSelectionRuleItem> getSceneMarketingProductSelectionRuleItems(DateTime now)
        {
            IList<SceneMarketingProductSelectionRuleItem> results = new List<SceneMarketingProductSelectionRuleItem>();

            string sql = "select * from scenemarketingproductselectionruleitem";

            try
            {
                using (DBThreadDataReader reader = DBHelper.GetReader(sql, new SQLiteParameter[0]))
                {
                    while (reader.Read())
                    {
                        SceneMarketingProductSelectionRuleItem item = new SceneMarketingProductSelectionRuleItem();

                        item.EntityKey = Convert.ToInt64(reader["EntityKey"]);
                        item.EntityType = Convert.ToString(reader["EntityType"]);
                        item.IncludeType = Convert.ToInt32(reader["IncludeType"]);
                        // The ruleUid column feeds PromotionProductSelectionRuleUid, the key that
                        // getSceneMarketingRules matches against SceneMarketingRule.Uid.
                        item.PromotionProductSelectionRuleUid = Convert.ToInt64(reader["ruleUid"]);
                        item.Uid = Convert.ToInt64(reader["Uid"]);

                        results.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerFactory.GetLogger().ErrorAsync(ex.Message);
                throw;
            }

            return results;
        }
    }
}
