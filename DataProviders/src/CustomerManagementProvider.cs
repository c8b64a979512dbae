/*
 * Reads the first row of the CustomerManagement table into a CustomerManagement object, copying
 * four customer-day columns and skipping any that are DBNull. It returns null when the table is
 * empty or when a SQLiteException is thrown and logged.
 */
using System;
using System.Data.SQLite;
using PeltaLin.Domain.Objects;
using cn.dalrerio.peltalin.checkout.domain;
using PeltaLin.Infrastructure.Data.Log;

namespace DataProviders
{
    internal class CustomerManagementProvider
    {
        #region 查询自动升降级配置信息
        public static CustomerManagement getCustomerManagement() {
            String sql = "select * from CustomerManagement";
            try
            {
                using (DBThreadDataReader dataReader = DBHelper.GetReader(sql))
                {
                    // The table is read as a single settings row, so any rows after the first are
                    // never looked at.
                    if (dataReader.Read())
                    {
                        CustomerManagement customerManagement = new CustomerManagement();
                        if (!DBNull.Value.Equals(dataReader["customerDay"])) customerManagement.CustomerDay = Convert.ToInt32(dataReader["customerDay"]);
                        if (!DBNull.Value.Equals(dataReader["customerDayPointMultiple"])) customerManagement.CustomerDayPointMultiple = Convert.ToDecimal(dataReader["customerDayPointMultiple"].ToString());
                        if (!DBNull.Value.Equals(dataReader["customerDayType"])) customerManagement.CustomerDayType = Convert.ToInt32(dataReader["customerDayType"]);
                        // CustomerDays is kept as raw text, and nothing in this method parses it.
                        if (!DBNull.Value.Equals(dataReader["customerDays"])) customerManagement.CustomerDays = Convert.ToString(dataReader["customerDays"]);
                        return customerManagement;

                    }
                }

            }
            catch (SQLiteException ex)
            {
                LoggerFactory.GetLogger().ErrorAsync("获取CustomerManagement失败：" + ex.ToString());
            }
            return null;
        }
        #endregion
    }
}
