using System;
using System.Collections.Generic;
using System.Data.SQLite;
using PeltaLin.Domain.Objects;
using PeltaLin.Infrastructure.Data.Log;
using PeltaLin.Persistence;
using Newtonsoft.Json;
using cn.dalrerio.peltalin.checkout.domain;

namespace DataProviders
{
    /// <summary>
    /// Reads shopping card rules joined with the promotion rules that reference them.
    /// </summary>
    public class ShoppingCardRuleProvider
    {
        /// <summary>
        /// Only uid affects the query. userId and now are accepted but not used.
        /// </summary>
        public static IList<ShoppingCardRule> getShoppingCardRules(int? userId, DateTime? now, long? uid)
        {
            string sql = "select sr.* ";
            List<SQLiteParameter> param = new List<SQLiteParameter>();

            sql += ",pr.uid as promotionRuleUid,pr.useType as promotionRuleUseType,pr.name as promotionRuleName,pr.type as promotionRuleType ";
            // This is a left join, so a card rule with several promotion rules comes back once per
            // promotion. A card rule with none comes back once, with null promotion columns.
            sql += "from shoppingcardrule sr left join promotionrule pr on sr.uid = pr.shoppingCardRuleUid ";

            if (uid.HasValue)
            {
                // This condition is appended as a WHERE clause, after the join.
                sql += "where sr.uid = @Uid ";
                param.Add(new SQLiteParameter("@Uid", uid));
            }

            return LoadPromotionCoupons(sql, param);
        }

        private static IList<ShoppingCardRule> LoadPromotionCoupons(string sqlSafe, List<SQLiteParameter> param)
        {
            List<ShoppingCardRule> sqlResults = new List<ShoppingCardRule>();

            using (DBThreadDataReader reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
            {
                while (reader.Read())
                {
                    ShoppingCardRule sc = new ShoppingCardRule();

                    // Every column is checked for DBNull, so missing values keep the
                    // ShoppingCardRule defaults.
                    if (DBNull.Value != reader["uid"])
                        sc.Uid = Convert.ToInt64(reader["uid"]);
                    if (DBNull.Value != reader["name"])
                        sc.Name = Convert.ToString(reader["name"]);
                    if (DBNull.Value != reader["durationInDays"])
                        sc.DurationInDays = Convert.ToInt32(reader["durationInDays"]);
                    if (DBNull.Value != reader["enable"])
                        sc.Enable = Convert.ToInt32(reader["enable"]);
                    if (DBNull.Value != reader["payLimit"])
                        sc.PayLimit = Convert.ToDecimal(reader["payLimit"]);

                    // These aliased columns are null when no promotion rule joined, and then
                    // PromotionRule keeps its defaults.
                    if (DBNull.Value != reader["promotionRuleUid"])
                        sc.PromotionRule.Uid = Convert.ToInt64(reader["promotionRuleUid"]);
                    if (DBNull.Value != reader["promotionRuleType"])
                        sc.PromotionRule.Type = Convert.ToString(reader["promotionRuleType"]);
                    if (DBNull.Value != reader["promotionRuleName"])
                        sc.PromotionRule.Name = Convert.ToString(reader["promotionRuleName"]);
                    if (DBNull.Value != reader["promotionRuleUseType"])
                        sc.PromotionRule.UseType = Convert.ToInt32(reader["promotionRuleUseType"]);

                    sqlResults.Add(sc);
                }
            }

            return sqlResults;
        }
    }
}
