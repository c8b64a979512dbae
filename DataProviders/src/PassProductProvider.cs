/*
 * Loads a customer's usable passes and the items under each. QueryPassProducts first reads the
 * customer's pass purchases joined with their pass definitions, then reads items and attaches each
 * one to its pass by CustomerPassProductUid, so the pass list must exist before items are loaded.
 * Errors inside either read are logged rather than thrown, leaving the rows read so far.
 */
using cn.dalrerio.peltalin.checkout.domain;
using PeltaLin.Domain.Objects;
using PeltaLin.Infrastructure.Data.Log;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace DataProviders
{
	class PassProductProvider
    {
        internal static List<PassProduct> QueryPassProducts(long customerUid)
		{
			// Passes come back oldest purchase first, in the SQL's buyDate order.
			var lstPassProduct = loadPassProducts(customerUid);
			loadPassProductItems(lstPassProduct);
			return lstPassProduct;
		}

		private static void loadPassProductItems(List<PassProduct> lstPassProduct)
        {
			// With no passes there is nothing to attach items to, so the item query is skipped.
			if (lstPassProduct.Count <= 0) return;

			// Built outside the try, so two passes sharing a CustomerPassProductUid make
			// ToDictionary throw to the caller.
			var passesByUid = lstPassProduct.ToDictionary(it => it.CustomerPassProductUid);
			// Reads items with uses left for all customers; rows whose pass is not in passesByUid
			// are skipped below.
			string sql = "SELECT c.* FROM customerpassproductitem c WHERE c.availableTimes > 0 ";

			try
			{
				using (DBThreadDataReader reader = DBHelper.GetReader(sql))
				{
					while (reader.Read())
					{
						PassProductItem passProductItem = new PassProductItem();
						// These conversions have no DBNull checks, so a null column throws, ends
						// the loop in the catch, and keeps the items attached before it.
						passProductItem.CustomerPassProductUid = Convert.ToInt64(reader["customerPassProductUid"]);
						passProductItem.CustomerPassProductItemUid = Convert.ToInt64(reader["uid"]);
						passProductItem.ProductUid = Convert.ToInt64(reader["productUid"]);
						passProductItem.Times = Convert.ToInt32(reader["buyAvailableTimes"]);
						passProductItem.AvailableTimes = Convert.ToInt32(reader["availableTimes"]);
						// TotalAvailableTimes starts equal to AvailableTimes, the count remaining
						// at load time.
						passProductItem.TotalAvailableTimes = Convert.ToInt32(reader["availableTimes"]);
						PassProduct pass = null;
						if (passesByUid.TryGetValue(passProductItem.CustomerPassProductUid, out pass))
						{
							pass.Items.Add(passProductItem);
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoggerFactory.GetLogger().ErrorAsync(ex.ToString());
			}
        }


		private static List<PassProduct> loadPassProducts(long customerUid)
		{
			List<PassProduct> passProducts = new List<PassProduct>();
			// The WHERE clause keeps only this customer's purchases with uses left that are not
			// past expireDate and have started, treating a null bound as open and comparing with
			// SQLite local time.
			string sql = "SELECT c.availableTimes,c.uid as customerPassProductUid,c.buyPrice,c.buyAvailableTimes ";
			sql += ",p.description,p.enable,p.price,p.productUid,p.times,p.uid,p.usageLimitType,p.promotionRuleUid,p.timeLimitType,p.limitBeginDateTime,p.limitEndDateTime,p.durationInDays ";
			sql += "FROM customerPassProduct c INNER JOIN passproduct p ON c.[passProductUid]=p.[uid] ";
			sql += "WHERE c.[customerUid] = @customerUid AND c.availableTimes > 0 ";
			sql += "AND (c.expireDate is null OR c.expireDate > datetime('now', 'localtime')) AND (c.validStartTime is null OR c.validStartTime <= datetime('now', 'localtime')) ";
			sql += "order by c.buyDate asc ";
			try {
				using (DBThreadDataReader reader = DBHelper.GetReader(sql, new SQLiteParameter("@customerUid", customerUid)))
				{
					while (reader.Read())
					{
						PassProduct product = new PassProduct();
						// AvailableTimes and TotalAvailableTimes both start as the purchase's
						// remaining count.
						if (DBNull.Value != reader["availableTimes"])
						{
							product.AvailableTimes = Convert.ToInt32(reader["availableTimes"]);
							product.TotalAvailableTimes = Convert.ToInt32(reader["availableTimes"]);
						}
						if (DBNull.Value != reader["description"]) product.Description = Convert.ToString(reader["description"]);
						if (DBNull.Value != reader["enable"]) product.Enable = Convert.ToInt32(reader["enable"]);
						if (DBNull.Value != reader["price"]) product.Price = Convert.ToDecimal(reader["price"]);
						if (DBNull.Value != reader["productUid"]) product.ProductUid = Convert.ToInt64(reader["productUid"]);
						// Times prefers the purchase's buyAvailableTimes over the definition's
						// times; for example buyAvailableTimes null and times 10 gives Times 10,
						// and both null leaves Times unset.
						if (DBNull.Value != reader["buyAvailableTimes"])
						{
							product.Times = Convert.ToInt32(reader["buyAvailableTimes"]);
						}
						else if (DBNull.Value != reader["times"])
						{
							product.Times = Convert.ToInt32(reader["times"]);
						}
						// Uid is the pass definition's uid, while CustomerPassProductUid is the
						// purchase row that items link to.
						if (DBNull.Value != reader["uid"]) product.Uid = Convert.ToInt64(reader["uid"]);
						if (DBNull.Value != reader["customerPassProductUid"]) product.CustomerPassProductUid = Convert.ToInt64(reader["customerPassProductUid"]);
						if (DBNull.Value != reader["usageLimitType"]) product.UsageLimitType = Convert.ToInt32(reader["usageLimitType"]);
						if (DBNull.Value != reader["promotionRuleUid"]) product.PromotionRuleUid = Convert.ToInt64(reader["promotionRuleUid"]);
						// ActualPrice comes from the purchase's buyPrice, whereas Price comes from
						// passproduct.
						if (DBNull.Value != reader["buyPrice"]) product.ActualPrice = Convert.ToDecimal(reader["buyPrice"]);
						if (DBNull.Value != reader["timeLimitType"]) product.TimeLimitType = Convert.ToInt32(reader["timeLimitType"]);
						if (DBNull.Value != reader["limitBeginDateTime"]) product.LimitBeginDateTime = Convert.ToDateTime(reader["limitBeginDateTime"]);
						if (DBNull.Value != reader["limitEndDateTime"]) product.LimitEndDateTime = Convert.ToDateTime(reader["limitEndDateTime"]);
						if (DBNull.Value != reader["durationInDays"]) product.DurationInDays = Convert.ToInt32(reader["durationInDays"]);

						passProducts.Add(product);
					}
				}
			}
			catch (Exception ex)
			{
				// After a failure the list filled so far is still returned.
				LoggerFactory.GetLogger().ErrorAsync(ex.ToString());
			}

			return passProducts;
		}
	}
}
