/*
 * Turns per-user settings into switches. Each method reads one value through
 * DataProviderManager.DataProvider.getUserConfigValue under its own numeric key and compares it
 * with a fixed string. Most methods are true only when the value is exactly "1".
 * serviceFeeBaseOnDiscountResult and cashBackSuperPromotion are true unless the value is "1".
 * comboShallAutoMatch is true unless the value is "0". Values are read again on every call and are
 * not cached.
 */
using System;
using cn.dalrerio.peltalin.checkout.data;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class DiscountSwitch
    {

        /// <summary>
        /// Comparing from the literal side means a null setting gives false here instead of
        /// throwing an exception.
        /// </summary>
        public static bool shoppingCardUnsuperPromotion(int? userId)
        {
            String shoppingCardUnsuperPromotionConfig = DataProviderManager.DataProvider.getUserConfigValue(userId, 1002);

            return "1".Equals(shoppingCardUnsuperPromotionConfig);
        }

        public static bool rewardCouponWhenCouponApplied(int? userId)
        {
            String config = DataProviderManager.DataProvider.getUserConfigValue(userId, 166);

            return "1".Equals(config);
        }

        /// <summary>
        /// Since only "0" switches it off, a missing or null setting leaves it on.
        /// </summary>
        public static bool comboShallAutoMatch(int? userId)
        {
            String config = DataProviderManager.DataProvider.getUserConfigValue(userId, 181);

            return !"0".Equals(config);
        }

        public static bool usePassProductNeedGaingPoint(int? userId)
        {
            String config = DataProviderManager.DataProvider.getUserConfigValue(userId, 603);
            return "1".Equals(config);
        }

        public static bool serviceFeeLevyTax(int? userId)
        {
            String config = DataProviderManager.DataProvider.getUserConfigValue(userId, 132);
            return "1".Equals(config);
        }

        /// <summary>
        /// The result is inverted, so a missing or null setting returns true, and only "1" returns
        /// false.
        /// </summary>
        public static bool serviceFeeBaseOnDiscountResult(int? userId)
        {
            String config = DataProviderManager.DataProvider.getUserConfigValue(userId, 151);

            return !"1".Equals(config);
        }

        public static bool diffCashBackSuper(int? userId)
        {
            String config = DataProviderManager.DataProvider.getUserConfigValue(userId, 564);

            return "1".Equals(config);
        }

        /// <summary>
        /// Same inverted pattern: the default is true, and only "1" turns it off.
        /// </summary>
        public static bool cashBackSuperPromotion(int? userId)
        {
            String config = DataProviderManager.DataProvider.getUserConfigValue(userId, 806);

            return !"1".Equals(config);
        }

        public static bool comboSuperProductDiscount(int? userId)
        {
            String config = DataProviderManager.DataProvider.getUserConfigValue(userId, 604);
            return "1".Equals(config);
        }

        public static bool manualSuperCashBackDiscount(int? userId)
        {
            String config = DataProviderManager.DataProvider.getUserConfigValue(userId, 606);
            return "1".Equals(config);
        }

        public static bool redemptionSuperPromotion(int? userId)
        {
            String config = DataProviderManager.DataProvider.getUserConfigValue(userId, 100010);
            return "1".Equals(config);
        }

        public static bool openSuperPromotion(int? userId)
        {
            String openSuperPromotion = DataProviderManager.DataProvider.getUserConfigValue(userId, 1088);
            return "1".Equals(openSuperPromotion);
        }
    }
}
