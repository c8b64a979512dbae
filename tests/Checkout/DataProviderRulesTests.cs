using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using cn.dalrerio.peltalin.checkout.domain;
using DataProviders;
using Xunit;
using static Tests.Checkout.CheckoutDb;

namespace Tests.Checkout
{
    /// <summary>The provider rules the checkout jobs rest on.</summary>
    [Collection("Database")]
    public class DataProviderRulesTests
    {
        [Theory]
        [InlineData("2020-01-01 00:00:00", "2099-12-31 23:59:59", 1, true)]
        [InlineData("2020-01-01 00:00:00", "2020-12-31 23:59:59", 1, false)]
        [InlineData("2098-01-01 00:00:00", "2099-12-31 23:59:59", 1, false)]
        [InlineData("2020-01-01 00:00:00", "2099-12-31 23:59:59", 0, false)]
        public void LoadsOnlyEnabledPromotionsInTheirDateWindow(string start, string end, int enable, bool loaded)
        {
            using (var db = new CheckoutDb())
            {
                db.Insert("promotionrule", new { uid = 1, type = "PromotionCashBack", enable, name = "20-5", startDatetime = start, endDatetime = end });
                db.Insert("promotioncashback", new { uid = 11, promotionRuleUid = 1, requireAmount = 20, backAmount = 5 });

                IList<PromotionCashBack> cashBacks = db.Provider.getPromotionCashBacks(UserId, DateTime.Today, null);

                Assert.Equal(loaded, cashBacks.Count == 1);
            }
        }

        [Fact]
        public void ServesRepeatedCallsFromTheCacheUntilRefreshed()
        {
            using (var db = new CheckoutDb())
            {
                db.ProductDiscount();
                IList<PromotionProductDiscountGroup> first = db.Provider.getPromotionProductDiscounts(UserId, DateTime.Today, null);
                db.Rule(502, "PromotionProductDiscount", "P2 50%");
                db.Insert("promotionproductdiscount", new { uid = 702, promotionRuleUid = 502, productUid = 2, discount = 50 });

                IList<PromotionProductDiscountGroup> second = db.Provider.getPromotionProductDiscounts(UserId, DateTime.Today, null);
                new PromotionCache().RefreshCache("promotionrule");
                bool reloaded = SpinWait.SpinUntil(() => db.Provider.getPromotionProductDiscounts(UserId, DateTime.Today, null).Count == 2, 5000);

                Assert.Same(first, second);
                Assert.True(reloaded);
            }
        }

        [Fact]
        public void SceneMarketingRulesAreLoadedForTheDayAsked()
        {
            using (var db = new CheckoutDb())
            {
                db.Insert("scenemarketingrule", new { uid = 1401, userId = UserId, enable = 1, startDatetime = "2024-03-01 00:00:00", endDatetime = "2024-03-31 23:59:59", isIncludeAll = 1 });

                IList<SceneMarketingRule> march = db.Provider.getSceneMarketingRules(new DateTime(2024, 3, 10), UserId);
                IList<SceneMarketingRule> april = db.Provider.getSceneMarketingRules(new DateTime(2024, 4, 10), UserId);

                Assert.Equal(1401, Assert.Single(march).Uid);
                Assert.Empty(april);
            }
        }

        [Theory]
        [InlineData(null, true, 0)]
        [InlineData(0L, true, 0)]
        [InlineData(999L, false, 0)]
        [InlineData(601L, false, 2)]
        public void SelectionRuleIsNeverNull(long? uid, bool isHistory, int items)
        {
            using (var db = new CheckoutDb())
            {
                db.Insert("promotionproductselectionrule", new { uid = 601, isIncludeAll = 0 });
                db.Insert("promotionproductselectionruleitem", new { uid = 611, productSelectionRuleUid = 601, entityType = "product", entityKey = 1, includeType = 1 });
                db.Insert("promotionproductselectionruleitem", new { uid = 612, productSelectionRuleUid = 601, entityType = "category", entityKey = 77, includeType = 1, group = 2 });

                PromotionProductSelectionRule rule = db.Provider.getPromotionProductSelectionRule(uid, UserId);

                Assert.NotNull(rule);
                Assert.Equal(isHistory, rule.IsHistory);
                Assert.Equal(items, rule.Items.Count);
                if (items > 0) Assert.Equal(2, rule.Items.Single(i => i.Uid == 612).Group);
            }
        }

        [Fact]
        public void NullColumnsKeepDefaults()
        {
            using (var db = new CheckoutDb())
            {
                db.Insert("promotionrule", new { uid = 1, type = "PromotionCashBack", enable = 1, startDatetime = "2020-01-01 00:00:00", endDatetime = "2099-12-31 23:59:59" });
                db.Insert("promotioncashback", new { uid = 11, promotionRuleUid = 1, requireAmount = 20, backAmount = 5 });
                db.Insert("cashcouponrule", new { uid = 1601, name = "cash 10", avaliableBeginTime = "08:00:00", cashAmount = 10 });

                PromotionCashBack cashBack = db.Provider.getPromotionCashBacks(UserId, DateTime.Today, null).Single();
                CashCouponRule cashCoupon = db.Provider.getCashCouponRules(UserId, DateTime.Today, null).Single();

                Assert.Null(cashBack.PromotionRule.Name);
                Assert.Null(cashBack.PromotionRule.CronExpression);
                Assert.Empty(cashBack.PromotionRule.Modes);
                Assert.Equal(new TimeSpan(8, 0, 0), cashCoupon.AvailableBeginTime.Value.TimeOfDay);
                Assert.Null(cashCoupon.AvailableEndTime);
                Assert.Null(cashCoupon.Description);
                Assert.Equal(10m, cashCoupon.CashAmount);
            }
        }
    }
}
