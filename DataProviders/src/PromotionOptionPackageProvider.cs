/*
 * Keeps a process-wide, lazily filled cache of promotion option packages keyed by uid. The first
 * call to getPromotionOptionPackages reads every row of the promotionOptionPackage table, later
 * calls reuse that result, and after ClearCache the next call reloads from the database.
 */
using cn.dalrerio.peltalin.checkout.domain;
using PeltaLin.Infrastructure.Data.Log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataProviders
{
    internal class PromotionOptionPackageProvider
    {
        /// <summary>
        /// Shared by all callers; null is the not-loaded state that getPromotionOptionPackages
        /// checks.
        /// </summary>
        private static Dictionary<long, PromotionOptionPackage> _currentPromotionOptionPackages = null;
        internal static List<PromotionOptionPackage> getPromotionOptionPackages(int? userId)
        {
            //如果还未获取当前可用的优惠则查询数据库
            if (_currentPromotionOptionPackages == null)
            {
                _currentPromotionOptionPackages = loadPromotionOptionPackages();
            }
            // Returns a new list built from the cached values, so callers can change it without
            // touching the cache, and lists already handed out stay filled after ClearCache.
            return _currentPromotionOptionPackages.Values.ToList();
        }

        internal static void ClearCache()
        {
            if (_currentPromotionOptionPackages != null)
            {
                _currentPromotionOptionPackages.Clear();
                _currentPromotionOptionPackages = null;
            }
        }

        private static Dictionary<long, PromotionOptionPackage> loadPromotionOptionPackages()
        {
            Dictionary<long, PromotionOptionPackage> promotionOptionPackages = new Dictionary<long, PromotionOptionPackage>();


            string sql = "select * from promotionOptionPackage order by packageOrder asc";

            try
            {
                PromotionOptionPackage package = null;

                using (var reader = DBHelper.GetReader(sql))
                {
                    while (reader.Read())
                    {
                        package = new PromotionOptionPackage();
                        //	`uid` INTEGER NOT NULL,
                        if (DBNull.Value != reader["uid"]) package.Uid = Convert.ToInt64(reader["uid"]);
                        //	`optionQuantity` decimal(8,1)
                        if (DBNull.Value != reader["optionQuantity"]) package.OptionQuantity = Convert.ToDecimal(reader["optionQuantity"]);

                        // Add throws on a duplicate uid; the catch below logs and rethrows it, so
                        // the field stays null and nothing is cached.
                        promotionOptionPackages.Add(package.Uid, package);
                    }
                }
            }
            catch (Exception e)
            {
                LoggerFactory.GetLogger().ErrorAsync(e.ToString());
                throw e;
            }
            return promotionOptionPackages;
        }
    }
}
