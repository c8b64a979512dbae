/*
 * Resolves which product uids a promotion coupon relates to. It reads the coupon's rule from
 * promotionrule, then queries one of six detail tables chosen by the rule's type. Some tables
 * store product uids directly, some store a product list string that
 * BasketItemUtil.parseBasketItems turns into basket items, and two reach products through product
 * selection rule items. The uids are gathered into one list in the order they are read.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Collections;

using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.util;
using PeltaLin.Infrastructure.Data.Log;

namespace DataProviders
{
    internal class PromotionProductProvider
    {
        /// <summary>
        /// 获取优惠券赠送的商品id
        /// </summary>
        /// <param name="promotionCouponUid"></param>
        /// <returns></returns>
        public static IList<long?> QueryPromotionProductUids(long promotionCouponUid)
        {
            IList<long?> promotionProductUids = new List<long?>();
            string sql = "select type,uid from promotionrule where promotionCouponUid = @promotionCouponUid";
            try
            {
                // The coupon uid is bound as a parameter, and each follow-up query likewise binds
                // the rule uid read from the first row.
                SQLiteParameter[] param = new SQLiteParameter[] { new SQLiteParameter("@promotionCouponUid", promotionCouponUid) };
                using (var reader = DBHelper.GetReader(sql, param))
                {
                    // Only the first rule row is read, so if several rules share the coupon uid,
                    // the rest are ignored.
                    if (reader.Read())
                    {
                        // type picks the detail table; each comparison ignores case, so for
                        // example PROMOTIONGIFT also selects the gift branch.
                        string type = Convert.ToString(reader["type"]);
                        long promotionRuleUid = Convert.ToInt64(reader["uid"]);

                        if ("promotioncombo".Equals(type, StringComparison.CurrentCultureIgnoreCase))
                        {
                            sql = "select productUid from promotioncombo where promotionRuleUid = @promotionRuleUid";
                            // Each detail reader is opened while the outer rule reader is still
                            // open on its first row.
                            using (var itemReader = DBHelper.GetReader(sql, new SQLiteParameter("@promotionRuleUid", promotionRuleUid)))
                            {
                                while (itemReader.Read())
                                {
                                    promotionProductUids.Add(Convert.ToInt64(itemReader["productUid"]));
                                }
                            }
                        }
                        else if ("promotiongift".Equals(type, StringComparison.CurrentCultureIgnoreCase))
                        {
                            sql = "select giftProductsAndCount from promotiongift where promotionRuleUid = @promotionRuleUid";
                            using (var itemReader = DBHelper.GetReader(sql, new SQLiteParameter("@promotionRuleUid", promotionRuleUid)))
                            {
                                while (itemReader.Read())
                                {
                                    // Each row holds a product list string, and every parsed
                                    // basket item adds its ProductUid, so one row can add several
                                    // uids.
                                    IList<BasketItem> giftItems = BasketItemUtil.parseBasketItems(Convert.ToString(itemReader["giftProductsAndCount"]));
                                    foreach (var item in giftItems)
                                    {
                                        promotionProductUids.Add(item.ProductUid);
                                    }
                                }
                            }
                        }
                        else if ("promotionproductdiscount".Equals(type, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Products come from the entityKey of the selection rule items tied to
                            // the discount's promotionProductSelectionRuleUid, not from the
                            // discount row itself.
                            sql = "SELECT pi.entityKey FROM promotionProductSelectionRuleItem pi LEFT JOIN promotionproductdiscount p " + " WHERE p.promotionRuleUid = @promotionRuleUid AND p.promotionProductSelectionRuleUid = pi.productSelectionRuleUid";
                            using (var itemReader = DBHelper.GetReader(sql, new SQLiteParameter("@promotionRuleUid", promotionRuleUid)))
                            {
                                while (itemReader.Read())
                                {
                                    promotionProductUids.Add(Convert.ToInt64(itemReader["entityKey"]));
                                }
                            }
                        }
                        else if ("promotionproductredemption".Equals(type, StringComparison.CurrentCultureIgnoreCase))
                        {
                            sql = "select redemptionProductsAndCount from promotionproductredemption where promotionRuleUid = @promotionRuleUid";
                            using (var itemReader = DBHelper.GetReader(sql, new SQLiteParameter("@promotionRuleUid", promotionRuleUid)))
                            {
                                while (itemReader.Read())
                                {
                                    // Parsed like the gift branch: each basket item in the string
                                    // adds one product uid.
                                    IList<BasketItem> redemptionItems = BasketItemUtil.parseBasketItems(Convert.ToString(itemReader["redemptionProductsAndCount"]));
                                    foreach (var item in redemptionItems)
                                    {
                                        promotionProductUids.Add(item.ProductUid);
                                    }
                                }
                            }
                        }
                        else if ("promotionsecondproducthalfprice".Equals(type, StringComparison.CurrentCultureIgnoreCase))
                        {
                            sql = "select productUid from promotionsecondproducthalfprice where promotionRuleUid = @promotionRuleUid";
                            using (var itemReader = DBHelper.GetReader(sql, new SQLiteParameter("@promotionRuleUid", promotionRuleUid)))
                            {
                                while (itemReader.Read())
                                {
                                    promotionProductUids.Add(Convert.ToInt64(itemReader["productUid"]));
                                }
                            }
                        }
                        else if ("PromotionCashBack".Equals(type, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Same lookup as the discount branch, against the promotionCashBack
                            // table.
                            sql = "SELECT pi.entityKey FROM promotionProductSelectionRuleItem pi LEFT JOIN promotionCashBack p " + " WHERE p.promotionRuleUid = @promotionRuleUid AND p.promotionProductSelectionRuleUid = pi.productSelectionRuleUid";
                            using (var itemReader = DBHelper.GetReader(sql, new SQLiteParameter("@promotionRuleUid", promotionRuleUid)))
                            {
                                while (itemReader.Read())
                                {
                                    promotionProductUids.Add(Convert.ToInt64(itemReader["entityKey"]));
                                }
                            }
                        }
                    }
                }
            }
            catch (SQLiteException exc)
            {
                LoggerFactory.GetLogger().ErrorAsync("获取优惠券对应的商品：" + exc.ToString());
            }
            return promotionProductUids;
        }
    }
}
