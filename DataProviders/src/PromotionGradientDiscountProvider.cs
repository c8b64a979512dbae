/*
 * Loads the enabled gradient discount rules in two passes. The first pass reads the
 * PromotionGradientDiscount rows joined to their promotion rules; the second reads every
 * promotionGradientDiscountItem belonging to those discounts and attaches each to its parent.
 * queryPromotionGradientDiscounts builds the filtered SQL, and loadPromotionGradientDiscounts maps
 * its rows and then calls buildPromotionGradientDiscountItems. That method collects the discount
 * uids, turns them into an IN list through getItemsInClause, and hands out the item rows through a
 * dictionary keyed by uid. The items are attached only after all discounts are read, because the
 * second query needs the full set of uids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cn.dalrerio.peltalin.checkout.domain;
using System.Data.SQLite;
using PeltaLin.Infrastructure.Data.Log;
using PeltaLin.Infrastructure.Data;

namespace DataProviders
{
    class PromotionGradientDiscountProvider
    {

        internal static IList<PromotionGradientDiscount> queryPromotionGradientDiscounts(int? userId, DateTime? now, long? promotionCouponUid)
        {
            List<SQLiteParameter> param = new List<SQLiteParameter>();

            // pgd.* brings in every discount column, so the lookups below for uid, discountType,
            // preferentialType, limitSameProduct and promotionProductSelectionRuleUid depend on
            // the table's own column names. pr.uid is not selected, so the only uid column comes
            // from pgd.
            string sqlSafe = "select pgd.* ";
            sqlSafe += ",pr.cronExpression,pr.excludeDateTime,pr.enjoyCustomerDiscount, pr.maxDiscountableQuantity, pr.promotionCouponUid,pr.discountHighPriceProductFirst,pr.forCustomer,pr.startdatetime,pr.enddatetime,pr.shoppingCardRuleUid,pr.useType,pr.name,pr.paymethods,pr.modes,pr.type,pr.userId,pr.customerLimitTimes ";
            sqlSafe += "from promotionrule pr inner join PromotionGradientDiscount pgd on pgd.promotionRuleUid = pr.uid ";
            // Only enabled gradient discount rules pass. The enable column is quoted with
            // backticks, which SQLite accepts as identifier quotes.
            sqlSafe += "where pr.type in ('PromotionGradientDiscount') and pr.`enable` = 1 ";

            if (now.HasValue)
            {
                // The same inclusive start/end window as the gift query applies, with the time
                // bound to tenths of a second.
                sqlSafe += "and pr.startDatetime <= @NowDate and pr.endDatetime >= @NowDate ";
                param.Add(new SQLiteParameter("@NowDate", now.Value.ToString("yyyy-MM-dd HH:mm:ss.f")));
            }

            if (promotionCouponUid.HasValue)
            {
                sqlSafe += "and pr.promotionCouponUid = @PromotionCouponUid ";
                param.Add(new SQLiteParameter("@PromotionCouponUid", promotionCouponUid));
            }

            // Ordering by rule uid fixes the order of the returned discounts.
            sqlSafe += "order by pr.uid asc ";

            return loadPromotionGradientDiscounts(sqlSafe, param);
        }

        private static IList<PromotionGradientDiscount> loadPromotionGradientDiscounts(string sqlSafe, List<SQLiteParameter> param)
        {
            IList<PromotionGradientDiscount> promotionGradientDiscounts = new List<PromotionGradientDiscount>();

            try
            {
                using (PeltaLin.Domain.Objects.DBThreadDataReader reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
                {
                    while (reader.Read())
                    {
                        PromotionGradientDiscount promotionGradientDiscount = new PromotionGradientDiscount();

                        // This uid is the discount's own key, not the rule's, and
                        // buildPromotionGradientDiscountItems later matches item rows against it.
                        if (DBNull.Value != reader["uid"])
                            promotionGradientDiscount.Uid = Convert.ToInt64(reader["uid"]);
                        // The column and property names differ: discountType fills
                        // DiscountCriteria, and preferentialType fills DiscountMethod.
                        if (DBNull.Value != reader["discountType"])
                            promotionGradientDiscount.DiscountCriteria = Convert.ToInt32(reader["discountType"]);
                        if (DBNull.Value != reader["preferentialType"])
                            promotionGradientDiscount.DiscountMethod = Convert.ToInt32(reader["preferentialType"]);
                        if (DBNull.Value != reader["limitSameProduct"])
                            promotionGradientDiscount.LimitSameProduct = Convert.ToInt32(reader["limitSameProduct"]);
                        if (DBNull.Value != reader["promotionProductSelectionRuleUid"])
                            promotionGradientDiscount.PromotionProductSelectionRuleUid = Convert.ToInt64(reader["promotionProductSelectionRuleUid"]);

                        if (DBNull.Value != reader["promotionRuleUid"])
                            promotionGradientDiscount.PromotionRule.Uid = Convert.ToInt64(reader["promotionRuleUid"]);
                        if (DBNull.Value != reader["useType"])
                            promotionGradientDiscount.PromotionRule.UseType = Convert.ToInt32(reader["useType"]);
                        // Only 1 becomes true; any other value becomes false.
                        if (DBNull.Value != reader["enjoyCustomerDiscount"])
                            promotionGradientDiscount.PromotionRule.EnjoyCustomerDiscount = Convert.ToInt32(reader["enjoyCustomerDiscount"]) == 1;
                        if (DBNull.Value != reader["forCustomer"])
                            promotionGradientDiscount.PromotionRule.ForCustomer = Convert.ToInt32(reader["forCustomer"]);
                        if (DBNull.Value != reader["CronExpression"])
                            promotionGradientDiscount.PromotionRule.CronExpression = Convert.ToString(reader["CronExpression"]);
                        if (DBNull.Value != reader["StartDateTime"])
                            promotionGradientDiscount.PromotionRule.StartDateTime = Convert.ToDateTime(reader["StartDateTime"]);
                        if (DBNull.Value != reader["EndDateTime"])
                            promotionGradientDiscount.PromotionRule.EndDateTime = Convert.ToDateTime(reader["EndDateTime"]);
                        if (DBNull.Value != reader["ExcludeDateTime"])
                            promotionGradientDiscount.PromotionRule.ExcludeDateTime = Convert.ToString(reader["ExcludeDateTime"]);
                        if (DBNull.Value != reader["name"])
                            promotionGradientDiscount.PromotionRule.Name = Convert.ToString(reader["name"]);
                        if (DBNull.Value != reader["paymethods"])
                            promotionGradientDiscount.PromotionRule.Paymethods = Convert.ToString(reader["paymethods"]);
                        // Commas split the text without trimming, so the spaces around entries are
                        // kept.
                        if (DBNull.Value != reader["modes"])
                            promotionGradientDiscount.PromotionRule.Modes = Convert.ToString(reader["modes"]).Split(',').ToList<string>();
                        if (DBNull.Value != reader["type"])
                            promotionGradientDiscount.PromotionRule.Type = Convert.ToString(reader["type"]);
                        if (DBNull.Value != reader["userId"])
                            promotionGradientDiscount.PromotionRule.UserId = Convert.ToInt64(reader["userId"]);
                        if (DBNull.Value != reader["customerLimitTimes"])
                            promotionGradientDiscount.PromotionRule.CustomerLimitTimes = Convert.ToInt32(reader["customerLimitTimes"]);

                        if (DBNull.Value != reader["promotionCouponUid"])
                            promotionGradientDiscount.PromotionCoupon.Uid = Convert.ToInt64(reader["promotionCouponUid"]);
                        if (DBNull.Value != reader["ShoppingCardRuleUid"])
                            promotionGradientDiscount.ShoppingCardRule.Uid = Convert.ToInt64(reader["ShoppingCardRuleUid"]);


                        promotionGradientDiscounts.Add(promotionGradientDiscount);
                    }
                }

                // This call runs after the first reader's using block has closed, so the two
                // queries are never open at once. An exception raised while loading items is also
                // logged and rethrown by the catch below.
                buildPromotionGradientDiscountItems(promotionGradientDiscounts);

                return promotionGradientDiscounts;
            }
            catch (Exception ex)
            {
                LoggerFactory.GetLogger().ErrorAsync(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Joins the uids into a parenthesised, comma-separated list: [3, 7, 12] gives "(3,7,12)".
        /// An empty list yields an empty string, not "()".
        /// </summary>
        private static String getItemsInClause(IList<long?> uids)
        {
            StringBuilder itemsInClause = new StringBuilder();

            if (uids.Count > 0)
            {
                itemsInClause.Append("(");
                for (int i = 0; i < uids.Count; i++)
                {
                    itemsInClause.Append(uids[i]).Append(",");
                }
                // This drops the last character, which is the comma after the final uid.
                itemsInClause.Remove(itemsInClause.Length - 1, 1);
                itemsInClause.Append(")");
            }

            return itemsInClause.ToString();
        }

        private static void buildPromotionGradientDiscountItems(IList<PromotionGradientDiscount> promotionGradientDiscounts)
        {
            // With no discounts there is nothing to attach. Returning here also keeps the IN from
            // being followed by the empty string that getItemsInClause returns for an empty list.
            if (promotionGradientDiscounts.Count == 0) { return; }

            IList<long?> uids = new List<long?>();
            // The dictionary maps each discount uid to its object, so item rows are attached by
            // lookup instead of scanning the list. If two discounts share a uid, the later one
            // overwrites the earlier entry and receives all the items for that uid.
            IDictionary<long?, PromotionGradientDiscount> uidsToPromotionGradientDiscounts = new Dictionary<long?, PromotionGradientDiscount>();
            foreach (PromotionGradientDiscount promotionGradientDiscount in promotionGradientDiscounts)
            {
                uids.Add(promotionGradientDiscount.Uid);
                uidsToPromotionGradientDiscounts[promotionGradientDiscount.Uid] = promotionGradientDiscount;
            }

            // The uid list is written into the SQL text itself, which is why the reader below is
            // given an empty parameter array.
            String sqlSafe = "select * from promotionGradientDiscountItem where promotionGradientDiscountUid in " + getItemsInClause(uids);

            using (PeltaLin.Domain.Objects.DBThreadDataReader reader = DBHelper.GetReader(sqlSafe, new SQLiteParameter[0]))
            {

                while (reader.Read())
                {
                    // Each item row becomes a new item. requireQuantity fills RequireValue, and a
                    // NULL column leaves its property at the default.
                    PromotionGradientDiscountItem promotionGradientDiscountItem = new PromotionGradientDiscountItem();

                    if (DBNull.Value != reader["discount"])
                        promotionGradientDiscountItem.Discount = Convert.ToDecimal(reader["discount"]);
                    if (DBNull.Value != reader["deductAmount"])
                        promotionGradientDiscountItem.DeductAmount = Convert.ToDecimal(reader["deductAmount"]);
                    if (DBNull.Value != reader["requireQuantity"])
                        promotionGradientDiscountItem.RequireValue = Convert.ToDecimal(reader["requireQuantity"]);
                    if (DBNull.Value != reader["specialAmount"])
                        promotionGradientDiscountItem.SpecialAmount = Convert.ToDecimal(reader["specialAmount"]);
                    // The IN filter returns only items whose parent uid was collected above, so
                    // the lookup by the converted long finds the parent. The item is then added to
                    // that discount's PromotionGradientDiscountItems collection.
                    if (DBNull.Value != reader["promotionGradientDiscountUid"])
                        uidsToPromotionGradientDiscounts[Convert.ToInt64(reader["promotionGradientDiscountUid"])].PromotionGradientDiscountItems.Add(promotionGradientDiscountItem);
                }
            }
        }
    }
}
