/*
 * Looks up the point rule for one customer category, passing the uid to the query as the
 * @categoryUid parameter. Only the first matching row is mapped, and each column is copied only
 * when it is not DBNull. The method returns null when no row matches or when a SQLiteException is
 * thrown and logged, so callers must handle null.
 */
using System;
using PeltaLin.Domain.Objects;
using System.Data.SQLite;
using cn.dalrerio.peltalin.checkout.domain;
using PeltaLin.Infrastructure.Data.Log;
namespace DataProviders
{
    internal class CustomerCategoryPointRuleProvider
    {
        #region 获取单个分类的积分规则
        public static CustomerCategoryPointRule getCustomerCategoryPointRule(long customerCategoryUid)
        {
            String sql = "select * from CustomerCategoryPointRule where categoryUid = @categoryUid";
            try
            {
                // Binding the value as a parameter keeps the uid out of the SQL text itself.
                using (DBThreadDataReader dataReader = DBHelper.GetReader(sql, new SQLiteParameter("@categoryUid", customerCategoryUid)))
                {
                    // Only the first row is read, so if several rows share a categoryUid, the rest
                    // are ignored.
                    if (dataReader.Read())
                    {
                        CustomerCategoryPointRule customerCategoryPointRule = new CustomerCategoryPointRule();
                        if (!DBNull.Value.Equals(dataReader["birthdayMultiple"])) customerCategoryPointRule.BirthdayMultiple = Convert.ToDecimal(dataReader["birthdayMultiple"].ToString());
                        if (!DBNull.Value.Equals(dataReader["CategoryUid"])) customerCategoryPointRule.CategoryUid = Convert.ToInt64(dataReader["CategoryUid"]);
                        if (!DBNull.Value.Equals(dataReader["NomalMultiple"])) customerCategoryPointRule.NomalMultiple = Convert.ToDecimal(dataReader["NomalMultiple"].ToString());
                        if (!DBNull.Value.Equals(dataReader["dayRange"])) customerCategoryPointRule.DayRange = Convert.ToInt32(dataReader["dayRange"]);
                        // Returning from inside the using block still disposes the reader before
                        // control leaves the method.
                        return customerCategoryPointRule;
                    }
                }
            }
            catch (SQLiteException ex)
            {
                LoggerFactory.GetLogger().ErrorAsync("获取CustomerCategoryPointRule失败：" + ex.ToString());
            }
            return null;
        }
        #endregion
    }
}
