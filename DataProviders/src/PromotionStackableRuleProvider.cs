/*
 * Reads the stackable promotion rules and the promotion rule uids each one covers, merging the
 * joined rows into one PromotionStackableRule per rule uid in first-seen order. The query carries
 * no parameters, and errors are logged in full and rethrown.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.domain;
using PeltaLin.Domain.Objects;
using System.Data.SQLite;
using PeltaLin.Infrastructure.Data.Log;
namespace DataProviders
{
    class PromotionStackableRuleProvider
    {
        internal static List<PromotionStackableRule> QueryPromotionStackableRules(int? userId)
        {
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            string sqlSafe = "select r.uid,r.name,ri.promotionRuleUid ";
            sqlSafe += "from promotionstackablerule r ";
            // The inner join matches items on both userId and rule uid, so a stackable rule with
            // no matching item is not returned at all.
            sqlSafe += "join promotionstackableruleitem ri on r.userId = ri.userId and r.uid = ri.stackableRuleUid ";
            return LoadPromotionStackableRules(sqlSafe, paras);
        }


        private static List<PromotionStackableRule> LoadPromotionStackableRules(string sqlSafe, List<SQLiteParameter> param)
        {
            Dictionary<long, PromotionStackableRule> rulesByUid = new Dictionary<long, PromotionStackableRule>();
            List<PromotionStackableRule> list = new List<PromotionStackableRule>();
            try
            {
                using (DBThreadDataReader reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
                {
                    while (reader.Read())
                    {
                        long uid = Convert.ToInt64(reader["uid"]);
                        PromotionStackableRule rule;
                        // Rows (1, A, 50), (1, A, 51), (2, B, 50) give [rule 1 with 50 and 51,
                        // rule 2 with 50], and a rule's name is taken from its first row.
                        if (!rulesByUid.TryGetValue(uid, out rule))
                        {
                            rule = new PromotionStackableRule();
                            rule.Uid = uid;
                            rule.Name = Convert.ToString(reader["name"]);
                            rulesByUid[uid] = rule;
                            list.Add(rule);
                        }
                        rule.PromotionRuleUids.Add(Convert.ToInt64(reader["promotionRuleUid"]));
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerFactory.GetLogger().ErrorAsync(ex.ToString());
                throw ex;
            }
            return list;
        }
    }
}
