/*
 * Lists enabled promotion rules, optionally limited to those active at a given time and to one
 * rule uid, and copies only uid, type, name and use type into each PromotionRule.
 * getPromotionRules builds the SQL and its parameters, and LoadPromotionRule maps one rule per
 * row.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.domain;
using PeltaLin.Domain.Objects;
using System.Data.SQLite;

namespace DataProviders
{
    public class PromotionProvider
    {
        public static List<PromotionRule> getPromotionRules(int? userId, DateTime? now, long? uid)
        {
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            string sqlSafe = "select pr.uid as promotionRuleUid,pr.useType as promotionRuleUseType,pr.name as promotionRuleName,pr.type as promotionRuleType ";
            sqlSafe += "from promotionrule pr ";
            sqlSafe += "where pr.enable = 1 ";
            // The time filter is inclusive on both ends and the uid filter matches a single rule;
            // leaving either argument null drops that filter.
            if (now!=null){ 
                sqlSafe += "and pr.startDatetime <= @NowDate and pr.endDatetime >= @NowDate ";
                paras.Add(new SQLiteParameter("@NowDate", now.Value.ToString("yyyy-MM-dd HH:mm:ss.f")));
            }
            if (uid!=null){
                sqlSafe += "and pr.uid = @Uid ";
                paras.Add(new SQLiteParameter("@Uid", uid));
            }
            return LoadPromotionRule(sqlSafe, paras);
        }
        private static List<PromotionRule> LoadPromotionRule(string sqlSafe, List<SQLiteParameter> param)
        {
            List<PromotionRule> list = new List<PromotionRule>();
            // There is no try/catch and no order clause, so database errors reach the caller
            // unlogged and rows come back in whatever order SQLite returns them.
            using (DBThreadDataReader reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
            {
                while (reader.Read())
                {
                    PromotionRule rule = new PromotionRule();
                    // Each column is checked for NULL, so a missing value leaves that property at
                    // its default.
                    if (!System.DBNull.Value.Equals(reader["promotionRuleUid"]))
                        rule.Uid = Convert.ToInt64(reader["promotionRuleUid"]);
                    if (!System.DBNull.Value.Equals(reader["promotionRuleType"]))
                        rule.Type = Convert.ToString(reader["promotionRuleType"]);
                    if (!System.DBNull.Value.Equals(reader["promotionRuleName"]))
                        rule.Name = Convert.ToString(reader["promotionRuleName"]);
                    if (!System.DBNull.Value.Equals(reader["promotionRuleUseType"]))
                        rule.UseType = Convert.ToInt32(reader["promotionRuleUseType"]);

                    list.Add(rule);
                }
            }
            return list;
        }
    }
}
