/*
 * Loads every row of the cashcouponrule table and turns each one into a CashCouponRule through
 * DBHelper.GetEntities. Nullable columns are read with GetNullableValue and the Uid, Name and
 * Description columns with GetValue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using cn.dalrerio.peltalin.checkout.domain;
using PeltaLin.Infrastructure.Extensions;
using PeltaLin.Domain.Objects;

namespace DataProviders
{
    public class CashCouponRuleProvider
    {
        public static IList<CashCouponRule> getCashCouponRules(int? userId, DateTime? now,long? uid) {
            // The query has no WHERE clause, so the result always holds the whole table, whatever
            // arguments are passed.
            string strSql = "select * from cashcouponrule";
            // Each string key in the lambda must match a column name exactly as it is spelled in
            // the table, including avaliableEndTime and avaliableBeginTime, or the read for that
            // property fails.
            return DBHelper.GetEntities(row =>
                    new CashCouponRule
                    {
                        AvailableEndTime = row.GetNullableValue<DateTime>("avaliableEndTime"),
                        AvailableBeginTime = row.GetNullableValue<DateTime>("avaliableBeginTime"),
                        CashAmount = row.GetNullableValue<decimal>("CashAmount"),
                        Description = row.GetValue<String>("Description"),
                        Enable = row.GetNullableValue<int>("Enable"),
                        EndDatetime = row.GetNullableValue<DateTime>("EndDatetime"),
                        PromotionProductSelectionRuleUid = row.GetNullableValue<long>("PromotionProductSelectionRuleUid"),
                        StackableQuantity = row.GetNullableValue<int>("StackableQuantity"),
                        StartDatetime = row.GetNullableValue<DateTime>("StartDatetime"),
                        Uid = row.GetValue<long>("Uid"),
                        Name = row.GetValue<String>("Name"),
                    }, strSql);

        }

    }
}
