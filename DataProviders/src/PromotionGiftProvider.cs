/*
 * Loads the enabled gift promotions, which are rules of type PromotionGift joined to their
 * promotiongift rows. Each row becomes a PromotionGift carrying its rule fields, the linked coupon
 * uid and the shopping card rule uid. QueryPromotionProductGift builds the filtered SQL and
 * parameters, and LoadPromotionProductGifts executes it and fills one object per row, skipping
 * NULL columns. The inner join leaves out any rule without a promotiongift row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using cn.dalrerio.peltalin.checkout.domain;
using PeltaLin.Infrastructure.Data.Log;
using PeltaLin.Infrastructure.Data;

namespace DataProviders
{
    class PromotionGiftProvider
    {
        internal static IList<PromotionGift> QueryPromotionProductGift(int? userId, DateTime? now, long? promotionCouponUid)
        {
            List<SQLiteParameter> param = new List<SQLiteParameter>();

            string sqlSafe = "select pg.promotionRuleUid, pg.giftProductsAndCount, pg.basketProductsAndCount, pg.basketProductOptionQuantity, pg.giftProductOptionQuantity,pg.basketSelectionAndCount, pg.giftSelectionAndCount, pg.limitTimes ";
            sqlSafe += ",pr.cronExpression,pr.excludeDateTime, pr.promotionCouponUid, pr.forCustomer,pr.startdatetime,pr.enddatetime,pr.shoppingCardRuleUid,pr.enjoyCustomerDiscount,pr.useType,pr.name,pr.paymethods,pr.modes,pr.type,pr.userId,pr.customerLimitTimes ";
            sqlSafe += "from promotionrule pr inner join promotiongift pg on pg.promotionRuleUid = pr.uid ";
            // Only enabled rules of the gift type are considered, and the optional filters below
            // are added with "and" after this fixed condition.
            sqlSafe += "where pr.enable = 1 and pr.type in ('PromotionGift') ";

            if (now.HasValue)
            {
                // A rule qualifies when now lies within its start and end times, both ends
                // included. The same @NowDate value serves both comparisons.
                sqlSafe += "and pr.startDatetime <= @NowDate and pr.endDatetime >= @NowDate ";
                // The time is sent down to tenths of a second and truncated, not rounded:
                // 14:05:09.87 is bound as "yyyy-MM-dd 14:05:09.8".
                param.Add(new SQLiteParameter("@NowDate", now.Value.ToString("yyyy-MM-dd HH:mm:ss.f")));
            }

            if (promotionCouponUid.HasValue)
            {
                // This keeps only the gift rules tied to the given coupon uid.
                sqlSafe += "and pr.promotionCouponUid = @PromotionCouponUid ";
                param.Add(new SQLiteParameter("@PromotionCouponUid", promotionCouponUid));
            }

            // Ordering by rule uid gives callers the gifts in a fixed order.
            sqlSafe += "order by pr.uid asc ";

            return LoadPromotionProductGifts(sqlSafe, param);
        }
        private static IList<PromotionGift> LoadPromotionProductGifts(string sqlSafe, List<SQLiteParameter> param)
        {
            IList<PromotionGift> promotionGifts = new List<PromotionGift>();

            try
            {
                PromotionGift promotionGift = null;

                using (PeltaLin.Domain.Objects.DBThreadDataReader reader = DBHelper.GetReader(sqlSafe, param.ToArray()))
                {
                    while (reader.Read())
                    {
                        promotionGift = new PromotionGift();

                        // The product and selection lists are copied as raw text and are not
                        // parsed here.
                        if (DBNull.Value != reader["basketProductsAndCount"])
                            promotionGift.BasketProductsAndCount = reader["basketProductsAndCount"].ToString();
                        if (DBNull.Value != reader["giftProductsAndCount"])
                            promotionGift.GiftProductsAndCount = reader["giftProductsAndCount"].ToString();
                        // The option-quantity columns land in properties with other names:
                        // basketProductOptionQuantity fills RequireItemsQuorumQuantity, and
                        // giftProductOptionQuantity fills GiftItemsQuorumQuantity.
                        if (DBNull.Value != reader["basketProductOptionQuantity"])
                            promotionGift.RequireItemsQuorumQuantity = Convert.ToDecimal(reader["basketProductOptionQuantity"]);
                        if (DBNull.Value != reader["giftProductOptionQuantity"])
                            promotionGift.GiftItemsQuorumQuantity = Convert.ToDecimal(reader["giftProductOptionQuantity"]);
                        if (DBNull.Value != reader["limitTimes"])
                            promotionGift.LimitTimes = Convert.ToInt32(reader["limitTimes"]);
                        if (DBNull.Value != reader["basketSelectionAndCount"])
                            promotionGift.BasketSelectionAndCount = Convert.ToString(reader["basketSelectionAndCount"]);
                        if (DBNull.Value != reader["giftSelectionAndCount"])
                            promotionGift.GiftSelectionAndCount = Convert.ToString(reader["giftSelectionAndCount"]);

                        // The rule columns are read under their unprefixed names, since the select
                        // takes them from pr without aliases.
                        if (DBNull.Value != reader["useType"])
                            promotionGift.PromotionRule.UseType = Convert.ToInt32(reader["useType"]);
                        if (DBNull.Value != reader["promotionRuleUid"])
                            promotionGift.PromotionRule.Uid = Convert.ToInt64(reader["promotionRuleUid"]);
                        if (DBNull.Value != reader["forCustomer"])
                            promotionGift.PromotionRule.ForCustomer = Convert.ToInt32(reader["forCustomer"]);
                        if (DBNull.Value != reader["CronExpression"])
                            promotionGift.PromotionRule.CronExpression = Convert.ToString(reader["CronExpression"]);
                        if (DBNull.Value != reader["StartDateTime"])
                            promotionGift.PromotionRule.StartDateTime = Convert.ToDateTime(reader["StartDateTime"]);
                        if (DBNull.Value != reader["EndDateTime"])
                            promotionGift.PromotionRule.EndDateTime = Convert.ToDateTime(reader["EndDateTime"]);
                        if (DBNull.Value != reader["ExcludeDateTime"])
                            promotionGift.PromotionRule.ExcludeDateTime = Convert.ToString(reader["ExcludeDateTime"]);
                        // Only the value 1 gives true; 0, 2 or any other number gives false.
                        if (DBNull.Value != reader["enjoyCustomerDiscount"])
                            promotionGift.PromotionRule.EnjoyCustomerDiscount = Convert.ToInt32(reader["enjoyCustomerDiscount"]) == 1;
                        if (DBNull.Value != reader["name"])
                            promotionGift.PromotionRule.Name = Convert.ToString(reader["name"]);
                        if (DBNull.Value != reader["paymethods"])
                            promotionGift.PromotionRule.Paymethods = Convert.ToString(reader["paymethods"]);
                        // The split is on commas with no trimming: "a, b" yields "a" and " b", and
                        // an empty string yields a list holding one empty entry.
                        if (DBNull.Value != reader["modes"])
                            promotionGift.PromotionRule.Modes = Convert.ToString(reader["modes"]).Split(',').ToList<string>();
                        if (DBNull.Value != reader["type"])
                            promotionGift.PromotionRule.Type = Convert.ToString(reader["type"]);
                        if (DBNull.Value != reader["userId"])
                            promotionGift.PromotionRule.UserId = Convert.ToInt64(reader["userId"]);
                        if (DBNull.Value != reader["customerLimitTimes"])
                            promotionGift.PromotionRule.CustomerLimitTimes = Convert.ToInt32(reader["customerLimitTimes"]);

                        // The coupon and shopping card rule are linked by uid only, written onto
                        // the PromotionCoupon and ShoppingCardRule objects the gift exposes. No
                        // other fields of either are loaded.
                        if (DBNull.Value != reader["promotionCouponUid"])
                            promotionGift.PromotionCoupon.Uid = Convert.ToInt64(reader["promotionCouponUid"]);
                        if (DBNull.Value != reader["ShoppingCardRuleUid"])
                            promotionGift.ShoppingCardRule.Uid = Convert.ToInt64(reader["ShoppingCardRuleUid"]);

                        promotionGifts.Add(promotionGift);
                    }
                }

                return promotionGifts;
            }
            catch (Exception ex)
            {
                // The message is logged and the same exception is rethrown, so the caller never
                // gets a partial list.
                LoggerFactory.GetLogger().ErrorAsync(ex.Message);
                throw ex;
            }
        }
    }
}
