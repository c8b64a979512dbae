/*
 * Static numeric helpers for checkout: truncating and rounding decimals to fixed places,
 * null-aware equality, rounding up to a digit count, counting decimal places and making time-based
 * keys. The rounding helpers turn a null input into 0.
 */
using System;

namespace cn.dalrerio.peltalin.checkout.util
{
    public class NumberUtil
    {

        private static DateTime jan1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static readonly Random random = new Random();

        public static decimal? roundKeepTwoDecimalPlaces(decimal? d)
        {
            if (!d.HasValue)
            {
                return decimal.Zero;
            }
            // Truncates toward negative infinity rather than rounding: 12.349 gives 12.34, and
            // -1.231 gives -1.24.
            return Math.Floor(d.GetValueOrDefault() * new decimal(100)) / new decimal(100);
        }

        public static bool Equals(int a, int b)
        {
            return a == b;
        }

        private static bool Equals(long a, long b)
        {
            return a == b;
        }

        public static bool Equals(decimal? a, decimal? b)
        {
            if (!a.HasValue && !b.HasValue)
            {
                return true;
            }
            else if (!a.HasValue || !b.HasValue)
            {
                return false;
            }
            // Both values pass through double, so two decimals that convert to the same double
            // compare equal.
            return Equals((double)a.Value, (double)b.Value);
        }

        private static bool Equals(double a, double b)
        {
            return a == b;
        }

        public static bool Equals(long? a, long? b)
        {
            if (!a.HasValue && !b.HasValue)
            {
                return true;
            }
            if (!a.HasValue)
            {
                return false;
            }
            if (!b.HasValue)
            {
                return false;
            }
            return Equals(a.Value, b.Value);
        }

        public static long createUid()
        {
            TimeSpan span = DateTime.UtcNow - jan1970;
            // Milliseconds since 1970 UTC are shifted up six decimal places, and a random value
            // from 0 to 999998 fills the low part; for 1,000 ms the key is 1,000,000,000 plus that
            // random value. Uniqueness within one millisecond rests on the random part alone.
            long time = (Convert.ToInt64(span.TotalMilliseconds)) * 1000000L;
            return time + random.Next(999999);
        }

        public static int getDecimalDigit(decimal? n)
        {
            // Formats with the current culture; null gives an empty string and so returns 0.
            // Example: 1.2500 trims to 1.25 and gives 4 - 1 - 1 = 2; 3.0 trims to 3. and gives 0.
            String str = n.ToString();
            if (str.IndexOf('.') == -1)
            {
                return 0;
            }
            str = str.TrimEnd('0');
            return str.Length - str.IndexOf('.') - 1;
        }

        public static decimal? ceiling(decimal? num, int digit)
        {
            // Example with digit 2: 1.231 becomes 123.1, its ceiling is 124, and the result is
            // 1.24; -1.239 gives -1.23 because the ceiling moves toward positive infinity.
            decimal i = decimal.Parse(Math.Pow(10, digit).ToString());
            num = Math.Ceiling(i * num.GetValueOrDefault());
            return num / i;
        }

        public static decimal? getPriceAfterRound(decimal? price)
        {
            // The round helpers differ only in their places (6 for prices, 2 for money and points,
            // 8 for rates, 10 for calculations); midpoints go away from zero, so 2.345 at two
            // places gives 2.35.
            return Math.Round(price.GetValueOrDefault(), 6, MidpointRounding.AwayFromZero);
        }

        public static decimal? getMoneyAfterRound(decimal? money)
        {
            return Math.Round(money.GetValueOrDefault(), 2, MidpointRounding.AwayFromZero);
        }

        public static decimal? getRateAfterRound(decimal? discountRate)
        {
            return Math.Round(discountRate.GetValueOrDefault(), 8, MidpointRounding.AwayFromZero);
        }

        public static decimal? getPointAfterRound(decimal? point)
        {
            return Math.Round(point.GetValueOrDefault(), 2, MidpointRounding.AwayFromZero);
        }

        public static decimal? getCalAfterRound(decimal? d)
        {
            return Math.Round(d.GetValueOrDefault(), 10, MidpointRounding.AwayFromZero);
        }
    }

}
