/*
 * Reads every settlement rule selection, highest priority first, into SettlementRuleSelect
 * objects; of the columns read, only the promotion rule uid is checked for NULL. Database errors
 * are not caught and reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using PeltaLin.Domain.Objects;
using PeltaLin.Infrastructure.Data.Log;
using PeltaLin.Persistence;
using PeltaLin.Infrastructure;
using DataProviders;
using cn.dalrerio.peltalin.checkout.domain;

namespace DataProviders
{
    class SettlementRuleSelectProvider
    {
        internal static IList<SettlementRuleSelect> QuerySettlementRuleSelects()
        {
            List<SettlementRuleSelect> results = new List<SettlementRuleSelect>();

            // The sorting is done in SQL: priorities 5, 10 and 1 come back as 10, 5, 1, and equal
            // priorities have no defined order.
            string sql = "select s.* from settlementruleselect as s order by s.priority desc";

            SQLiteParameter[] param = { new SQLiteParameter() };

            using (DBThreadDataReader reader = DBHelper.GetReader(sql, param))
            {
                while (reader.Read())
                {
                    SettlementRuleSelect ruleSelect = new SettlementRuleSelect();

                    // uid and priority are converted without a NULL check, so a NULL in either
                    // makes Convert throw.
                    ruleSelect.Uid = Convert.ToInt64(reader["uid"]);
                    ruleSelect.Priority = Convert.ToInt32(reader["priority"]);
                    ruleSelect.DiscountName = Convert.ToString(reader["discountName"]);
                    ruleSelect.DiscountType = Convert.ToString(reader["discountType"]);

                    ruleSelect.PromotionRuleName = Convert.ToString(reader["promotionRuleName"]);

                    // A selection without a promotion rule leaves PromotionRuleUid at the value
                    // the new object starts with.
                    if (DBNull.Value != reader["promotionRuleUid"]) { 
                        ruleSelect.PromotionRuleUid = Convert.ToInt64(reader["promotionRuleUid"]);
                    }

                    results.Add(ruleSelect);
                }
            }

            return results;
        }
    }
}
