/*
 * Reads every row of the promotion rule to customer category link table into
 * PromotionRuleCustomerCategory objects, one per row, with no filtering or grouping; errors are
 * logged and rethrown.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.domain;
using PeltaLin.Domain.Objects;
using System.Data.SQLite;
using PeltaLin.Infrastructure.Data.Log;

namespace DataProviders
{
    class PromotionRuleCustomerCategoryProvider
    {
        /// <summary>
        /// 查询促销规则关联的会员分类
        /// </summary>
        /// <returns></returns>
        internal static IList<PromotionRuleCustomerCategory> queryPromotionRuleCustomerCategories()
        {
            IList<PromotionRuleCustomerCategory> list = new List<PromotionRuleCustomerCategory>();
            string sqlSafe = "select * from promotionrulecustomercategory";
            try
            {
                using (DBThreadDataReader reader = DBHelper.GetReader(sqlSafe))
                {
                    while (reader.Read())
                    {
                        PromotionRuleCustomerCategory ruleCustomerCategory = new PromotionRuleCustomerCategory();

                        // ruleUid and CustomerCategoryUid stay at their defaults when NULL.
                        if (!System.DBNull.Value.Equals(reader["ruleUid"]))
                            ruleCustomerCategory.PromotionRuleUid = Convert.ToInt64(reader["ruleUid"]);
                        // uid is converted without a DBNull check, so each row must carry one; a
                        // NULL there makes Convert.ToInt64 throw, and the catch below logs and
                        // rethrows it.
                        ruleCustomerCategory.Uid = Convert.ToInt64(reader["uid"]);
                        if (!System.DBNull.Value.Equals(reader["CustomerCategoryUid"]))
                            ruleCustomerCategory.CustomerCategoryUid = Convert.ToInt64(reader["CustomerCategoryUid"]);
                        list.Add(ruleCustomerCategory);
                    }
                }
                // An empty table gives an empty list.
                return list;
            }
            catch (Exception ex)
            {
                LoggerFactory.GetLogger().ErrorAsync(ex.Message);
                throw ex;
            }
        }
    }
}
