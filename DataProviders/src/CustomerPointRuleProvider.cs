/*
 * Loads the store's customer point settings from local SQLite tables and maps each row onto a
 * checkout domain object. Each method runs its own fixed query through DBHelper.GetReader and
 * disposes the reader with a using block. The methods share no state, so they can be called in any
 * order. A SQLiteException is logged and swallowed, and the method returns whatever it had built
 * up to that point. Other exceptions, such as conversion failures, propagate to the caller.
 */
using System;
using PeltaLin.Domain.Objects;
using System.Text;
using System.Collections.Generic;
using System.Data.SQLite;
using PeltaLin.Infrastructure.Data.Log;
using cn.dalrerio.peltalin.checkout.domain;

namespace DataProviders
{
    /// <summary>
    /// All members are static and hold no fields, so every call reads the database afresh and
    /// nothing is cached between calls.
    /// </summary>
    internal class CustomerPointRuleProvider
    {

        #region 查询店铺的积分制度
        /// <summary>
        /// Only the first row is mapped. The result stays null when the table is empty or the read
        /// fails with a SQLiteException, so callers must check it before use.
        /// </summary>
        public static CustomerPointRule QueryCustomerPointRule()
        {
            String sql = "SELECT * FROM CustomerPointRule";
            // Starting at null lets the caller tell an empty table or a logged failure from a row
            // whose columns were all null, which still yields a non-null object with default
            // properties.
            CustomerPointRule customerPointRule = null; 
            try
            {
                using (DBThreadDataReader dataReader = DBHelper.GetReader(sql))
                {
                    // A single Read instead of a loop takes only the first row. The query has no
                    // ORDER BY, so with several rows the chosen one is whichever SQLite returns
                    // first.
                    if (dataReader.Read())
                    {
                        customerPointRule = new CustomerPointRule();
                        // Each column is set only when it is not null, so the properties of null
                        // columns keep their defaults. Other columns in the row are ignored.
                        if (!DBNull.Value.Equals(dataReader["amountExchangePoint"]))
                            customerPointRule.AmountExchangePoint = Convert.ToDecimal(dataReader["amountExchangePoint"]);
                        // Integer columns go through Convert.ToInt32, so a stored value outside
                        // the int range throws OverflowException. That is not a SQLiteException,
                        // so it leaves the method uncaught.
                        if (!DBNull.Value.Equals(dataReader["enablePointExchange"])) customerPointRule.EnablePointExchange = Convert.ToInt32(dataReader["enablePointExchange"]);
                        if (!DBNull.Value.Equals(dataReader["enablePointReward"])) customerPointRule.EnablePointReward = Convert.ToInt32(dataReader["enablePointReward"]);
                        if (!DBNull.Value.Equals(dataReader["pointExchangeAmount"])) customerPointRule.PointExchangeAmount = Convert.ToDecimal(dataReader["pointExchangeAmount"]);
                        if (!DBNull.Value.Equals(dataReader["pointExchangeOneProduct"])) customerPointRule.PointExchangeOneProduct = Convert.ToDecimal(dataReader["pointExchangeOneProduct"]);
                        if (!DBNull.Value.Equals(dataReader["pointExchangeType"])) customerPointRule.PointExchangeType = Convert.ToInt32(dataReader["pointExchangeType"]);
                        if (!DBNull.Value.Equals(dataReader["pointRewardRequiredAmount"])) customerPointRule.PointRewardRequiredAmount = Convert.ToDecimal(dataReader["pointRewardRequiredAmount"]);
                        if (!DBNull.Value.Equals(dataReader["pointRewardType"])) customerPointRule.PointRewardType = Convert.ToInt32(dataReader["pointRewardType"]);
                        if (!DBNull.Value.Equals(dataReader["barcodeProductPoint"])) customerPointRule.BarcodeProductPoint = Convert.ToInt32(dataReader["barcodeProductPoint"]);
                        if (!DBNull.Value.Equals(dataReader["uid"])) customerPointRule.Uid = Convert.ToInt64(dataReader["uid"]);
                        if (!DBNull.Value.Equals(dataReader["amountToExchange"])) customerPointRule.AmountToExchange = Convert.ToDecimal(dataReader["amountToExchange"]);
                        if (!DBNull.Value.Equals(dataReader["discountNoPoint"])) customerPointRule.DiscountNoPoint = Convert.ToInt32(dataReader["discountNoPoint"]);
                        if (!DBNull.Value.Equals(dataReader["shortfallExchangeable"])) customerPointRule.ShortfallExchangeable = Convert.ToInt32(dataReader["shortfallExchangeable"]);
                        if (!DBNull.Value.Equals(dataReader["amountExchangeMode"])) customerPointRule.AmountExchangeMode = Convert.ToInt32(dataReader["amountExchangeMode"]);
                        if (!DBNull.Value.Equals(dataReader["maxPercentage"])) customerPointRule.MaxPercentage = Convert.ToDecimal(dataReader["maxPercentage"]);
                        if (!DBNull.Value.Equals(dataReader["vipPriceNotPoint"])) customerPointRule.VipPriceNotPoint = Convert.ToInt32(dataReader["vipPriceNotPoint"]);
                        if (!DBNull.Value.Equals(dataReader["maxExchangePointOnce"])) customerPointRule.MaxExchangePointOnce = Convert.ToDecimal(dataReader["maxExchangePointOnce"]);
                        if (!DBNull.Value.Equals(dataReader["calculateRule"])) customerPointRule.CalculateRule = Convert.ToInt32(dataReader["calculateRule"]);
                    }
                }
               
            }
            catch (SQLiteException ex)
            {
                // The logging call is not awaited, and the method moves straight on to return.
                LoggerFactory.GetLogger().ErrorAsync("获取店铺的积分制度失败：" + ex.ToString());
            }
            // This is either null or an object filled from the first row.
            return customerPointRule;
        }
        #endregion

        #region 查询积分可兑换的商品
        /// <summary>
        /// The query returns every row of CustomerPointExchangeProduct. Only SQLiteException is
        /// caught, in which case the rows already read are returned.
        /// </summary>
        public static List<CustomerPointExchangeProduct> QueryCustomerPointExchangeProducts(long customerPointRuleUid)
        {
            // The list is created before the try block, so the caller always gets a list, possibly
            // empty, and never null.
            List<CustomerPointExchangeProduct> customerPointExchangeProductList = new List<CustomerPointExchangeProduct>();
            try
            {
                // The query has no filter, so customerPointRuleUid plays no part in which rows
                // come back. Building the reader inside the try means a SQLiteException raised
                // while opening it is also logged.
                string sql = "select * from CustomerPointExchangeProduct";
                using (DBThreadDataReader dataReader = DBHelper.GetReader(sql))
                {

                    // Without ORDER BY, items keep whatever row order SQLite produces.
                    while (dataReader.Read())
                    {
                        CustomerPointExchangeProduct customerPointExchangeProduct = new CustomerPointExchangeProduct();
                        // productUid is converted without a null check. A null value makes Convert
                        // throw InvalidCastException, which is not caught here and escapes the
                        // method.
                        customerPointExchangeProduct.ProductUid = Convert.ToInt64(dataReader["productUid"]);
                        // Comparing against DBNull.Value with != is a reference check. It matches
                        // the DBNull.Value.Equals form used elsewhere because DBNull has a single
                        // instance.
                        if (dataReader["pointExchangeOneProduct"] != DBNull.Value) customerPointExchangeProduct.PointExchangeOneProduct = Convert.ToDecimal(dataReader["pointExchangeOneProduct"]);
                        customerPointExchangeProductList.Add(customerPointExchangeProduct);
                    }
                }
            }
            catch (SQLiteException ex)
            {
                LoggerFactory.GetLogger().ErrorAsync("获取积分可兑换的商品失败：" + ex.ToString());
            }
            return customerPointExchangeProductList;
        }
        #endregion

        #region 积分兑换相关的请求
        #region 查询附属的分类积分规则列表
        /// <summary>
        /// 查询附属的分类积分规则列表
        /// </summary>
        public static List<CategoryPointRule> QueryCategoryPointRules(int? userId)
        {
            // Created before the try block so that a failed query still returns an empty list
            // rather than null.
            List<CategoryPointRule> categoryPointRuleList = new List<CategoryPointRule>();
            try
            {
                // The query has no filter, so userId does not narrow the rows that are read.
                String sql = "select * from CategoryPointRule";
                using (DBThreadDataReader dataReader = DBHelper.GetReader(sql))
                {
                    while (dataReader.Read())
                    {
                        CategoryPointRule categoryPointRule = new CategoryPointRule();
                        // CategoryUid and RuleType are required. A null in either makes Convert
                        // throw InvalidCastException, which is not caught and aborts the whole
                        // read.
                        categoryPointRule.CategoryUid = Convert.ToInt64(dataReader["CategoryUid"]);
                        // FixedPoint and SellPricePercent are optional and stay at their defaults
                        // when null, so a rule of either type may carry only one of them.
                        if (dataReader["FixedPoint"] != DBNull.Value)
                            categoryPointRule.FixedPoint = Convert.ToDecimal(dataReader["FixedPoint"]);
                        categoryPointRule.RuleType = Convert.ToInt32(dataReader["RuleType"]);
                        if (dataReader["SellPricePercent"] != DBNull.Value)
                            categoryPointRule.SellPricePercent = Convert.ToDecimal(dataReader["SellPricePercent"]);
                        categoryPointRuleList.Add(categoryPointRule);
                    }
                }
            }
            catch (SQLiteException ex)
            {
                LoggerFactory.GetLogger().ErrorAsync("获取分类积分规则失败：" + ex.ToString());
            }
            return categoryPointRuleList;
        }
        #endregion

        #region 查询积分兑换金额对应的兑换金额
        /// <summary>
        /// 查询积分兑换金额对应的兑换金额
        /// </summary>
        public static List<CustomerPointExchangeAmount> QueryCustomerPointExchangeAmount()
        {
            // Created outside the try block so a logged failure still gives the caller a non-null
            // list.
            List<CustomerPointExchangeAmount> customerPointExchangeAmountList = new List<CustomerPointExchangeAmount>();
            try
            {
                // Descending order puts the largest pointExchangeAmount first. SQLite sorts NULL
                // below every value, so in descending order rows with a null amount come last. For
                // example, amounts 50, NULL and 200 come back as 200, 50, NULL.
                String sql = "select * from CustomerPointExchangeAmount order by pointExchangeAmount desc";
                using (DBThreadDataReader dataReader = DBHelper.GetReader(sql))
                {
                    while (dataReader.Read())
                    {
                        CustomerPointExchangeAmount customerPointExchangeAmount = new CustomerPointExchangeAmount();
                        // uid is required, since a null value throws an uncaught
                        // InvalidCastException. The remaining columns are optional and keep their
                        // defaults when null.
                        customerPointExchangeAmount.Uid = Convert.ToInt64(dataReader["uid"]);
                        if (dataReader["AmountToExchange"] != DBNull.Value)
                            customerPointExchangeAmount.AmountToExchange = Convert.ToDecimal(dataReader["AmountToExchange"]);
                        if (dataReader["PointExchangeAmount"] != DBNull.Value)
                            customerPointExchangeAmount.PointExchangeAmount = Convert.ToDecimal(dataReader["PointExchangeAmount"]);
                        // These two columns use the Equals form of the null check. It tests the
                        // same condition as the != DBNull.Value checks above.
                        if (!DBNull.Value.Equals(dataReader["amountExchangeMode"]))
                            customerPointExchangeAmount.AmountExchangeMode = Convert.ToInt32(dataReader["amountExchangeMode"]);
                        if (!DBNull.Value.Equals(dataReader["maxPercentage"]))
                            customerPointExchangeAmount.MaxPercentage = Convert.ToDecimal(dataReader["maxPercentage"]);
                        customerPointExchangeAmountList.Add(customerPointExchangeAmount);
                    }
                }
            }
            catch (SQLiteException ex)
            {
                LoggerFactory.GetLogger().ErrorAsync("获取分类积分规则失败：" + ex.ToString());
            }
            // The list keeps the descending order from the query, because rows are appended in the
            // order they are read.
            return customerPointExchangeAmountList;
        }
        #endregion
        #endregion
    }
}
