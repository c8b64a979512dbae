/*
 * Reads every row of CustomerCategoryFestivalPointRule into a list of rule objects. Each of the
 * four columns is copied only when it is not DBNull, so an unset column leaves the object's
 * default value in place. A SQLiteException is logged and the rows read so far are returned, so
 * callers get a possibly partial or empty list but never null.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using PeltaLin.Domain.Objects;
using cn.dalrerio.peltalin.checkout.domain;
using PeltaLin.Infrastructure.Data.Log;

namespace DataProviders
{
    internal class CustomerCategoryFestivalPointRuleProvider
    {
        #region 获取节日积分规则中类型的配置
        public static List<CustomerCategoryFestivalPointRule> getCustomerCategoryFestivalPointRules()
        {
            String sql = "select * from CustomerCategoryFestivalPointRule";
            List<CustomerCategoryFestivalPointRule> festivalPointRules = new List<CustomerCategoryFestivalPointRule>();
            try
            {
                // The using block disposes the reader even when an exception ends the loop early.
                using (DBThreadDataReader dataReader = DBHelper.GetReader(sql))
                {
                    while (dataReader.Read())
                    {
                        CustomerCategoryFestivalPointRule customerCategoryFestivalPointRule = new CustomerCategoryFestivalPointRule();
                        if (!DBNull.Value.Equals(dataReader["CategoryUid"])) customerCategoryFestivalPointRule.CategoryUid = Convert.ToInt64(dataReader["CategoryUid"]);
                        if (!DBNull.Value.Equals(dataReader["BeginDate"])) customerCategoryFestivalPointRule.BeginDate = Convert.ToDateTime(dataReader["BeginDate"]);
                        if (!DBNull.Value.Equals(dataReader["EndDate"])) customerCategoryFestivalPointRule.EndDate = Convert.ToDateTime(dataReader["EndDate"]);
                        // Multiple is converted through its string form, and
                        // Convert.ToDecimal(string) parses that text with the current culture's
                        // number format.
                        if (!DBNull.Value.Equals(dataReader["Multiple"])) customerCategoryFestivalPointRule.Multiple = Convert.ToDecimal(dataReader["Multiple"].ToString());
                        festivalPointRules.Add(customerCategoryFestivalPointRule);
                    }
                }

            }
            catch (SQLiteException ex)
            {
                // After logging, control falls through to the return below, so a failed query
                // looks to the caller like an empty or shorter rule list.
                LoggerFactory.GetLogger().ErrorAsync("获取CustomerCategoryFestivalPointRule失败：" + ex.ToString());
            }
            return festivalPointRules;
        }
        #endregion
    }
}
