using cn.dalrerio.peltalin.checkout.domain;
using PeltaLin.Infrastructure.Data.Log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataProviders
{
    /// <summary>
    /// Static cache of option packages keyed by uid, shared by every caller; it stays loaded until
    /// ClearCache sets it back to null.
    /// </summary>
    internal class PromotionOptionPackageProvider
    {
        private static Dictionary<long, PromotionOptionPackage> _currentPromotionOptionPackages = null;
        /// <summary>
        /// userId is not used; every caller gets the same cached set. Each call returns a new list
        /// over the cached objects.
        /// </summary>
        internal static List<PromotionOptionPackage> getPromotionOptionPackages(int? userId)
        {
            //如果还未获取当前可用的优惠则查询数据库
            if (_currentPromotionOptionPackages == null)
            {
                // The check and the assignment are not locked, so two threads calling at once can
                // both query the database.
                _currentPromotionOptionPackages = getPromotionOptionPackagesByUids();
            }
            return _currentPromotionOptionPackages.Values.ToList();
        }

        internal static void ClearCache()
        {
            if (_currentPromotionOptionPackages != null)
            {
                _currentPromotionOptionPackages.Clear();
                // Setting the field to null, not just emptying it, makes the next call reload from
                // the database.
                _currentPromotionOptionPackages = null;
            }
        }

        private static Dictionary<long, PromotionOptionPackage> getPromotionOptionPackagesByUids()
        {
            Dictionary<long, PromotionOptionPackage> promotionOptionPackages = new Dictionary<long, PromotionOptionPackage>();


            string query1Sql = "select * from promotionOptionPackage order by packageOrder asc";

            try
            {
                PromotionOptionPackage tmpObject = null;

                using (var reader1 = DBHelper.GetReader(query1Sql))
                {
                    while (reader1.Read())
                    {
                        tmpObject = new PromotionOptionPackage();
                        //	`uid` INTEGER NOT NULL,
                        if (DBNull.Value != reader1["uid"]) tmpObject.Uid = Convert.ToInt64(reader1["uid"]);
                        //	`optionQuantity` decimal(8,1)
                        if (DBNull.Value != reader1["optionQuantity"]) tmpObject.OptionQuantity = Convert.ToDecimal(reader1["optionQuantity"]);

                        // Add throws on a duplicate uid, and a row with a null uid is keyed as 0,
                        // which then aborts the whole load.
                        promotionOptionPackages.Add(tmpObject.Uid, tmpObject);
                    }
                }
            }
            catch (Exception e)
            {
                LoggerFactory.GetLogger().ErrorAsync(e.ToString());
                // Rethrowing with "throw e" resets the stack trace to this line.
                throw e;
            }
            return promotionOptionPackages;
        }
    }
}
