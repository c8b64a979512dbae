/*
 * Test fixture that gives each test its own databases under a GUID-named temp folder. The
 * constructor points the static DatabaseFiles.AppRoot and DataProviderManager.DataProvider at this
 * folder and a new provider. Insert writes any anonymous object as a row, and the other helpers
 * build common rows and baskets for user 10. Dispose resets both statics and deletes the folder,
 * so tests using it must not overlap.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.vo;
using DataProviders;
using PeltaLin.Domain.Objects;

namespace Tests.Checkout
{
    /// <summary>
    /// The databases in a temp folder with the provider installed and its cache empty; rows are
    /// written with parameterised SQL.
    /// </summary>
    internal sealed class CheckoutDb : IDisposable
    {
        public const int UserId = 10;

        private readonly string root = Path.Combine(Path.GetTempPath(), "checkout-tests-" + Guid.NewGuid().ToString("N"));

        public CheckoutDb()
        {
            // Set before CreateIfMissing so the files are created inside this fixture's folder.
            DatabaseFiles.AppRoot = root;
            DatabaseFiles.CreateIfMissing(Databases.AllData);
            new PromotionCache().Clear();
            Provider = new DefaultPromotionDataProvider();
            DataProviderManager.DataProvider = Provider;
        }

        public DefaultPromotionDataProvider Provider { get; private set; }

        /// <summary>Inserts one row into a Sync table; the properties of <paramref name="row"/> are the columns.</summary>
        public void Insert(string table, object row)
        {
            var properties = row.GetType().GetProperties();
            // Property names become quoted column names and parameters: new { uid = 11, discount =
            // 80 } gives insert into t ("uid", "discount") values (@uid, @discount).
            string sql = "insert into " + table + " (" + string.Join(", ", properties.Select(p => "\"" + p.Name + "\""))
                + ") values (" + string.Join(", ", properties.Select(p => "@" + p.Name)) + ")";
            using (SQLiteConnection connection = DatabaseFiles.Open(Databases.Sync))
            using (var cmd = new SQLiteCommand(sql, connection))
            {
                foreach (var p in properties)
                    cmd.Parameters.AddWithValue("@" + p.Name, p.GetValue(row) ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>An enabled promotion rule valid from 2020 to 2099.</summary>
        public void Rule(long uid, string type, string name, long? couponUid = null, int useType = 0)
        {
            // useType 0 is PromotionUseType.PROMOTION_USE; passing 1 with a couponUid makes a
            // coupon rule.
            Insert("promotionrule", new { uid, userId = UserId, type, enable = 1, name, startDatetime = "2020-01-01 00:00:00", endDatetime = "2099-12-31 23:59:59", promotionCouponUid = couponUid, useType });
        }

        /// <summary>Rule 501 "P1 80%": product 1 at 80 percent.</summary>
        public void ProductDiscount()
        {
            Rule(501, "PromotionProductDiscount", "P1 80%");
            Insert("promotionproductdiscount", new { uid = 701, userId = UserId, promotionRuleUid = 501, productUid = 1, discount = 80 });
        }

        public static BasketItem Item(long productUid, decimal quantity, decimal price)
        {
            // Every item is in category 1 and gets batch productUid × 10, e.g. product 2 gets
            // batch 20.
            return new BasketItem(productUid, quantity, price, null, null) { Name = "P" + productUid, CategoryUid = 1, BatchUid = productUid * 10 };
        }

        public static DiscountContext Basket(params BasketItem[] items)
        {
            var context = new DiscountContext();
            // UserId and RootUserId are both 10, matching the userId written by Rule and the other
            // helpers.
            context.UserId = UserId;
            context.RootUserId = UserId;
            foreach (BasketItem item in items)
                context.Basket.BasketItems.Add(item);
            return context;
        }

        public void Dispose()
        {
            // Statics are reset before the folder is deleted, so a later test doesn't reach this
            // provider or path.
            DataProviderManager.DataProvider = null;
            DatabaseFiles.AppRoot = null;
            Directory.Delete(root, true);
        }
    }
}
