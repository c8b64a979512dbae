/*
 * Runs the checkout engine end to end in a throwaway folder: it points DatabaseFiles at a temp
 * root, creates the databases, writes one product-discount promotion into the Sync database with
 * parameterised SQL, installs DefaultPromotionDataProvider and prices a two-line basket through
 * DiscountService. The finally block resets the root and deletes the folder even when a step
 * throws.
 */
using System;
using System.Data.SQLite;
using System.IO;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.discount;
using cn.dalrerio.peltalin.checkout.vo;
using DataProviders;
using PeltaLin.Domain.Objects;

namespace Examples
{
    /// <summary>Checkout: a promotion written to SQLite is read by DataProviders and applied by the engine.</summary>
    public static class CheckoutExample
    {
        public static void Run()
        {
            // A GUID suffix gives each run its own folder, so separate runs don't share database
            // files.
            string root = Path.Combine(Path.GetTempPath(), "checkout-example-" + Guid.NewGuid().ToString("N"));
            // Set before any database call so the files are created under the temp root.
            DatabaseFiles.AppRoot = root;
            try
            {
                DatabaseFiles.CreateIfMissing(Databases.AllData);
                Console.WriteLine("databases created: PosDB/PosDB.db, PosDB/Sync.db (in a temp folder)");

                using (SQLiteConnection connection = DatabaseFiles.Open(Databases.Sync))
                {
                    // Rule 501 for user 10 is enabled and valid from 2020 to 2099; the detail row
                    // links to it through promotionRuleUid 501 and sets product 1001 to 80
                    // percent.
                    Execute(connection, "insert into promotionrule (uid, userId, type, enable, name, startDatetime, endDatetime) values (@p0, @p1, @p2, 1, @p3, @p4, @p5)",
                        501, 10, "PromotionProductDiscount", "Coffee 20% off", "2020-01-01 00:00:00", "2099-12-31 23:59:59");
                    Execute(connection, "insert into promotionproductdiscount (uid, userId, promotionRuleUid, productUid, discount) values (@p0, @p1, @p2, @p3, @p4)",
                        701, 10, 501, 1001, 80);
                }

                DataProviderManager.DataProvider = new DefaultPromotionDataProvider();
                var context = new DiscountContext();
                context.UserId = 10;
                // UserId 10 matches the userId of the inserted rows; product 1001 is the
                // discounted coffee, and 1002 has no promotion.
                context.Basket.BasketItems.Add(new BasketItem(1001, 2, 10m, null, null) { Name = "Coffee" });
                context.Basket.BasketItems.Add(new BasketItem(1002, 1, 5.5m, null, null) { Name = "Bagel" });
                DiscountResult result = DiscountService.Instance.calculateDiscount(context);

                foreach (var group in DataProviderManager.DataProvider.getPromotionProductDiscounts(10, DateTime.Today, null))
                    Console.WriteLine("promotion loaded: " + group.PromotionRule.Name);
                Console.WriteLine("basket: 2 x Coffee at 10.00, 1 x Bagel at 5.50");
                Console.WriteLine("total before discount: " + result.getTotalOriginalMoney(null));
                Console.WriteLine("total after discount:  " + result.getTotalMoney(null));
            }
            finally
            {
                // Reset first so the static root no longer points at the folder being deleted.
                DatabaseFiles.AppRoot = null;
                Directory.Delete(root, true);
            }
        }

        private static void Execute(SQLiteConnection connection, string sql, params object[] values)
        {
            using (var cmd = new SQLiteCommand(sql, connection))
            {
                // Values bind by position: the first goes to @p0, the second to @p1 and so on, so
                // the SQL must name them in that order.
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
