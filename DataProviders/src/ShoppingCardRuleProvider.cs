/*
 * Loads shopping card rules joined with the promotion rules that point at them, optionally
 * narrowed to one card rule uid. getShoppingCardRules assembles the SQL text and the parameter
 * list. LoadShoppingCardRules runs the query and maps each row, copying a column only when it is
 * not NULL. Each result row becomes its own ShoppingCardRule, so a card rule is not merged across
 * rows.
 */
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
    public class ShoppingCardRuleProvider
    {
        public static IList<ShoppingCardRule> getShoppingCardRules(int? userId, DateTime? now, long? uid)
        {
            string sql = "select sr.* ";
            List<SQLiteParameter> param = new List<SQLiteParameter>();

            // The promotion columns are aliased because sr.* already supplies uid and name;
            // without the aliases, the reader's lookups by name could not tell the two tables
            // apart.
            sql += ",pr.uid as promotionRuleUid,pr.useType as promotionRuleUseType,pr.name as promotionRuleName,pr.type as promotionRuleType ";
            // The left join keeps card rules that have no promotion rule, whose promotion columns
            // come back NULL; a card rule referenced by two promotion rules yields two rows.
            sql += "from shoppingcardrule sr left join promotionrule pr on sr.uid = pr.shoppingCardRuleUid ";

            // A null uid adds no filter, and every card rule is returned.
            if (uid.HasValue)
            {
                // This condition is appended as a WHERE clause, after the join.
                sql += "where sr.uid = @Uid ";
                // The uid goes in as a bound parameter; the SQL text itself only gains fixed
                // fragments.
                param.Add(new SQLiteParameter("@Uid", uid));
            }

            return LoadShoppingCardRules(sql, param);
        }

        private static IList<ShoppingCardRule> LoadShoppingCardRules(string sqlSafe, List<SQLiteParameter> param)
        {
            List<ShoppingCardRule> rules = new List<ShoppingCardRule>();

            using (DBThreadDataReader reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
            {
                while (reader.Read())
                {
                    ShoppingCardRule cardRule = new ShoppingCardRule();

                    if (DBNull.Value != reader["uid"])
                        cardRule.Uid = Convert.ToInt64(reader["uid"]);
                    if (DBNull.Value != reader["name"])
                        cardRule.Name = Convert.ToString(reader["name"]);
                    if (DBNull.Value != reader["durationInDays"])
                        cardRule.DurationInDays = Convert.ToInt32(reader["durationInDays"]);
                    if (DBNull.Value != reader["enable"])
                        cardRule.Enable = Convert.ToInt32(reader["enable"]);
                    if (DBNull.Value != reader["payLimit"])
                        cardRule.PayLimit = Convert.ToDecimal(reader["payLimit"]);

                    // PromotionRule is written to without being created here, so it must already
                    // exist on a new ShoppingCardRule; for card rules without a promotion, all
                    // these setters are skipped.
                    if (DBNull.Value != reader["promotionRuleUid"])
                        cardRule.PromotionRule.Uid = Convert.ToInt64(reader["promotionRuleUid"]);
                    if (DBNull.Value != reader["promotionRuleType"])
                        cardRule.PromotionRule.Type = Convert.ToString(reader["promotionRuleType"]);
                    if (DBNull.Value != reader["promotionRuleName"])
                        cardRule.PromotionRule.Name = Convert.ToString(reader["promotionRuleName"]);
                    if (DBNull.Value != reader["promotionRuleUseType"])
                        cardRule.PromotionRule.UseType = Convert.ToInt32(reader["promotionRuleUseType"]);

                    // Rows are added as they are read: card rule 7 with two promotion rules
                    // appears twice, both with Uid 7, each carrying one promotion.
                    rules.Add(cardRule);
                }
            }

            return rules;
        }
    }
}
