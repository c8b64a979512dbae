/*
 * Loads one product selection rule together with its items from SQLite by rule uid. The query uses
 * a left join so the rule row comes back even when the rule has no items. Every result row is
 * folded into a single PromotionProductSelectionRule: the rule columns are copied from each row,
 * and each non-null item uid adds one item. A null or zero uid returns an empty rule flagged as
 * history without querying. A SQLite error is logged, and the rule is returned as far as it was
 * filled.
 */
using System;
using cn.dalrerio.peltalin.checkout.domain;
using PeltaLin.Domain.Objects;
using System.Data.SQLite;
using PeltaLin.Infrastructure.Data.Log;

namespace DataProviders
{
    class PromotionProductSelectionRuleProvider
    {
        /// <summary>
        /// 通过商品选择规则的编号获取商品选择规则
        /// </summary>
        /// <param name="promotionProductSelectionRuleUid">商品选择规则的编号</param>
        /// <returns></returns>
        public static PromotionProductSelectionRule getPromotionProductSelectionRule(long? promotionProductSelectionRuleUid)
        {
            PromotionProductSelectionRule rule = new PromotionProductSelectionRule();
            // A null or 0 uid means no rule is linked, so no query runs and the caller gets a
            // fresh rule whose only set flag is IsHistory.
            if (null == promotionProductSelectionRuleUid || 0 == promotionProductSelectionRuleUid)
            {
                rule.IsHistory = true;
                return rule;
            }
            try
            {
                string sqlSafe = "select r.uid, r.isIncludeAll, ri.uid as iuid, ri.entityType, ri.entityKey, ri.includeType, ri.`group` ";
                sqlSafe += "from PromotionProductSelectionRule r left join PromotionProductSelectionRuleItem ri on r.uid = ri.productSelectionRuleUid ";

                sqlSafe += "where r.uid = " + promotionProductSelectionRuleUid.Value;
                using (DBThreadDataReader reader = DBHelper.GetReader(sqlSafe))
                {
                    // A rule with three items yields three rows that all repeat the same rule uid
                    // and isIncludeAll, so rewriting them on each row is harmless. If no rule
                    // matches, the loop never runs and the default rule is returned without
                    // IsHistory being set.
                    while (reader.Read())
                    {
                        rule.Uid = Convert.ToInt64(reader["uid"]);
                        if (!System.DBNull.Value.Equals(reader["isIncludeAll"]))
                            rule.IsIncludeAll = Convert.ToInt32(reader["isIncludeAll"]);
                        

                        // iuid is NULL only on the single row the left join produces for a rule
                        // with no items, so such a rule ends with an empty item list.
                        if (!System.DBNull.Value.Equals(reader["iuid"]))
                        {
                            PromotionProductSelectionRuleItem item = new PromotionProductSelectionRuleItem();
                            item.EntityKey = Convert.ToInt64(reader["entityKey"]);
                            item.EntityType = Convert.ToString(reader["entityType"]);
                            item.IncludeType = Convert.ToInt32(reader["includeType"]);
                            item.Uid = Convert.ToInt64(reader["iuid"]);
                            if (!System.DBNull.Value.Equals(reader["group"])){
                                item.Group = Convert.ToInt32(reader["group"]);
                            }
                            rule.Items.Add(item);
                        }
                    }
                }
            }
            catch (SQLiteException ex)
            { 
                LoggerFactory.GetLogger().ErrorAsync("获取商品选择规则失败："+ex.ToString());
            }
            return rule;
        }
    }
}
