/*
 * Builds the settlement rule list for a user: every row of the settlementrule table, plus one
 * fixed extra rule when the user's parent id equals one specific value. QuerySettlementRules reads
 * the table first, then calls getParentUserId, which consults UserView and falls back to the given
 * id. Database errors are not caught here and reach the caller.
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
    class SettlementRuleProvider
    {
        internal static IList<SettlementRule> QuerySettlementRules(int? userId)
        {
            List<SettlementRule> results = new List<SettlementRule>();

            // userId does not filter this query; every user gets the same table rows, and userId
            // only decides whether the extra rule below is added.
            string sql = "select s.* from settlementrule as s";

            SQLiteParameter[] param = { new SQLiteParameter() };

            using (DBThreadDataReader reader = DBHelper.GetReader(sql, param))
            {
                while (reader.Read())
                {
                    SettlementRule rule = new SettlementRule();

                    rule.Uid = Convert.ToInt64(reader["uid"]);
                    rule.DiscountName = Convert.ToString(reader["discountName"]);
                    rule.DiscountType = Convert.ToString(reader["discountType"]);

                    results.Add(rule);
                }
            }

            // 父商户为指定商户时，追加一条“定制换购”结算规则
            int parentUid = getParentUserId(userId.GetValueOrDefault());
            // With a null userId the lookup runs for 0. Because getParentUserId falls back to its
            // argument, a user with no UserView row or a NULL parent also qualifies when its own
            // id equals this value.
            if(parentUid == 4174835)
            {
                SettlementRule rule = new SettlementRule();
                // The appended rule's values are fixed here rather than read from the table.
                rule.Uid = 1000060001L;
                rule.DiscountName = "XX定制换购";
                rule.DiscountType = "PromotionProductRedemption";
                results.Add(rule);
            }
            
            return results;
        }

        /// <summary>
        /// 根据了userId，找parentUserId。如果没找到，还是返回userId
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        private static int getParentUserId(int userId)
        {
            string sql = "select parentUserId from UserView where userId = @userId";
            
            using (DBThreadDataReader reader = DBHelper.GetReader(sql, new SQLiteParameter[] { new SQLiteParameter("@userId", userId) })) 
            {
                // Only the first matching row is read; a NULL parentUserId falls through to the
                // same fallback as a missing row.
                if (reader.Read())
                {
                    if (DBNull.Value != reader["parentUserId"])
                    {
                        return Convert.ToInt32(reader["parentUserId"]);
                    }
                }
            }
            
            return userId;
        }
    }
}
