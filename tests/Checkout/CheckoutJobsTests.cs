/*
 * Tests the discount engine end to end. Each test opens a fresh CheckoutDb and writes promotion,
 * coupon, card, point or settlement rows into SQLite. It then builds a basket and checks totals or
 * side results from DiscountService, DiscountSelector, DiscountAnalysor and DiscountBuilder. The
 * Database collection stops these tests from running in parallel, which matters because CheckoutDb
 * sets static state. A frequent basket is product 1 twice at 10 plus product 2 once at 5, which is
 * 25 before discounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cn.dalrerio.peltalin.checkout.discount;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.vo;
using Xunit;
using static Tests.Checkout.CheckoutDb;

namespace Tests.Checkout
{
    /// <summary>The engine's jobs with DefaultPromotionDataProvider reading a real SQLite file.</summary>
    [Collection("Database")]
    public class CheckoutJobsTests
    {
        /// <summary>
        /// Every priced result comes from this singleton call, which reads promotions through the
        /// provider that CheckoutDb installed.
        /// </summary>
        private static DiscountResult Calculate(DiscountContext context)
        {
            return DiscountService.Instance.calculateDiscount(context);
        }

        /// <summary>
        /// The basket is 2 × 10 + 1 × 5.5 = 25.5 in every case; only the discounts differ.
        /// </summary>
        [Theory]
        [InlineData("plain", 25.5)]
        [InlineData("member 90%", 22.95)]
        [InlineData("whole order 90%", 22.95)]
        [InlineData("whole order 30 off, P2 fixed price", 5.5)]
        public void CalculatesBasketWithoutPromotions(string kind, double expected)
        {
            using (new CheckoutDb())
            {
                BasketItem p1 = Item(1, 2, 10m);
                BasketItem p2 = Item(2, 1, 5.5m);
                DiscountContext context = Basket(p1, p2);
                // Member case: customer 7 with 90 percent on each line, 25.5 × 0.9 = 22.95.
                if (kind == "member 90%")
                {
                    context.Customer.Uid = 7;
                    p1.CustomerDiscount = 90;
                    p2.CustomerDiscount = 90;
                }
                // Whole-order 90 percent gives the same 22.95 without a customer.
                if (kind == "whole order 90%") context.EntireDiscount = 90;
                // P2 at a fixed price keeps its 5.5, so the 30 deduction can only take P1's 20,
                // leaving 5.5.
                if (kind == "whole order 30 off, P2 fixed price")
                {
                    context.EntireDeductAmount = 30;
                    p2.FixPrice = true;
                }

                DiscountResult result = Calculate(context);

                Assert.Equal(25.5m, result.getTotalOriginalMoney(null));
                Assert.Equal((decimal)expected, result.getTotalMoney(null));
            }
        }

        [Fact]
        public void RoundsAndAddsFees()
        {
            using (new CheckoutDb())
            {
                DiscountContext rounded = Basket(Item(1, 1, 12.37m));
                rounded.RoundingType = RoundingType.WIPE_ZERO_JIAO;
                DiscountContext taxed = Basket(Item(1, 1, 100m));
                taxed.TaxFeeRate = 10;
                taxed.ServiceFeeRate = 5;

                DiscountResult r1 = Calculate(rounded);
                DiscountResult r2 = Calculate(taxed);

                // 12.37 becomes 12.00, and the removed 0.37 is reported as Rounding.
                Assert.Equal(12.00m, r1.TotalAmountAfterDiscountAppliedWithAdditionalPrice);
                Assert.Equal(0.37m, r1.Rounding);
                // Tax 10 percent and service 5 percent are both taken on 100: 100 + 10 + 5 = 115,
                // not compounded (which would give 115.5).
                Assert.Equal(115m, r2.TotalAmountAfterDiscountAppliedWithAdditionalPrice);
            }
        }

        /// <summary>
        /// Expected totals from 25: product discount 20 × 0.8 + 5 = 21; gift of one P2 for two P1,
        /// 25 − 5 = 20; second P1 at 50 percent, 10 + 5 + 5 = 20; three items at 90 percent, 22.5;
        /// combo of 2 × P1 and 1 × P2 for 12; P2 redeemed for 1 once spend reaches 20, 20 + 1 = 21;
        /// 5 back from 20 spent, 20.
        /// </summary>
        [Theory]
        [InlineData("PromotionProductDiscount", 21)]
        [InlineData("PromotionGift", 20)]
        [InlineData("PromotionSecondProductHalfPrice", 20)]
        [InlineData("PromotionGradientDiscount", 22.5)]
        [InlineData("PromotionCombo", 12)]
        [InlineData("PromotionProductRedemption", 21)]
        [InlineData("PromotionCashBack", 20)]
        public void AppliesEachPromotionKindLoadedFromTheDatabase(string type, double expected)
        {
            using (var db = new CheckoutDb())
            {
                // Rule uid 1 uses its type as its name; each case adds only the detail rows tying
                // to it through promotionRuleUid 1 or a group uid, and shares the basket and
                // assertions.
                db.Rule(1, type, type);
                switch (type)
                {
                    case "PromotionProductDiscount":
                        db.Insert("promotionproductdiscount", new { uid = 11, promotionRuleUid = 1, productUid = 1, discount = 80 });
                        break;
                    case "PromotionGift":
                        // Product uid and count pairs: two of product 1 earn one of product 2.
                        db.Insert("promotiongift", new { uid = 11, promotionRuleUid = 1, basketProductsAndCount = "1:2", giftProductsAndCount = "2:1" });
                        break;
                    case "PromotionSecondProductHalfPrice":
                        db.Insert("promotionsecondproducthalfpricegroup", new { uid = 11, promotionRuleUid = 1, secondProductDiscount = 50 });
                        db.Insert("promotionsecondproducthalfprice", new { uid = 12, promotionRuleUid = 1, productUid = 1, groupUid = 11 });
                        break;
                    case "PromotionGradientDiscount":
                        db.Insert("promotiongradientdiscount", new { uid = 11, promotionRuleUid = 1, discountType = 0, preferentialType = 0 });
                        db.Insert("promotiongradientdiscountitem", new { uid = 12, promotionGradientDiscountUid = 11, requireQuantity = 3, discount = 90 });
                        break;
                    case "PromotionCombo":
                        db.Insert("promotioncombogroup", new { uid = 11, promotionRuleUid = 1, comboPrice = 12 });
                        db.Insert("promotionoptionpackage", new { uid = 21, optionQuantity = 1, packageOrder = 1 });
                        db.Insert("promotionoptionpackage", new { uid = 22, optionQuantity = 1, packageOrder = 2 });
                        db.Insert("promotioncombo", new { uid = 31, promotionRuleUid = 1, promotionComboGroupUid = 11, productUid = 1, productQuantity = 2, promotionOptionPackageUid = 21 });
                        db.Insert("promotioncombo", new { uid = 32, promotionRuleUid = 1, promotionComboGroupUid = 11, productUid = 2, productQuantity = 1, promotionOptionPackageUid = 22 });
                        break;
                    case "PromotionProductRedemption":
                        db.Insert("promotionproductredemptiongroup", new { uid = 11, promotionRuleUid = 1, requireTotalAmount = 20, redemptionPrice = 1, limitTimes = 1 });
                        db.Insert("promotionoptionpackage", new { uid = 21, optionQuantity = 1, packageOrder = 1 });
                        db.Insert("promotionproductredemptionnew", new { uid = 31, promotionRuleUid = 1, promotionProductRedemptionGroupUid = 11, productUid = 2, promotionOptionPackageUid = 21 });
                        break;
                    case "PromotionCashBack":
                        db.Insert("promotioncashback", new { uid = 11, promotionRuleUid = 1, requireAmount = 20, backAmount = 5, stackableQuantity = 1 });
                        break;
                }

                DiscountResult result = Calculate(Basket(Item(1, 2, 10m), Item(2, 1, 5m)));

                Assert.Equal(25m, result.getTotalOriginalMoney(null));
                Assert.Equal((decimal)expected, result.getTotalMoney(null));
            }
        }

        [Fact]
        public void AppliesCouponPresentedAtCheckout()
        {
            using (var db = new CheckoutDb())
            {
                db.Insert("promotioncoupon", new { uid = 81, userId = UserId, name = "10-2", enable = 1, codeLength = 8, startDate = "2020-01-01 00:00:00", endDate = "2099-12-31 23:59:59" });
                // Rule 801 for coupon 81 has useType 1, PromotionUseType.COMMON_COUPON_USE.
                db.Rule(801, "PromotionCashBack", "coupon 10-2", 81, 1);
                db.Insert("promotioncashback", new { uid = 11, promotionRuleUid = 801, requireAmount = 10, backAmount = 2, stackableQuantity = 1 });
                DiscountContext context = Basket(Item(1, 2, 10m));
                // Presents code C1 for coupon 81; the 10-2 cash back then takes 20 down to 18, and
                // C1 is listed as used.
                context.DiscountCredential.addCouponCode(81, "C1", null);

                DiscountResult result = Calculate(context);

                Assert.Equal(18m, result.getTotalMoney(null));
                Assert.Equal(new[] { "C1" }, result.UsedCouponCodes);
            }
        }

        [Fact]
        public void OffersPromotionsForTheCashierToChoose()
        {
            using (var db = new CheckoutDb())
            {
                db.ProductDiscount();

                // getEnableDiscountRules lists candidate rules; rule 501 comes pre-selected,
                // saving 4 (20 → 16) for a total of 21.
                ExpectedMatchingRule offered = DiscountService.Instance.getEnableDiscountRules(Basket(Item(1, 2, 10m), Item(2, 1, 5m)));

                ExpectedMatchingRuleItem item = Assert.Single(offered.ExpectedRuleItems);
                Assert.Equal(501, item.RuleUid);
                Assert.True(item.Selected);
                Assert.Equal(4m, item.DiscountMoney);
                Assert.Equal(21m, offered.TotalAmount);
            }
        }

        [Fact]
        public void CashierChoiceDeselectingPromotionIsHonoured()
        {
            using (var db = new CheckoutDb())
            {
                db.ProductDiscount();
                DiscountContext context = Basket(Item(1, 2, 10m), Item(2, 1, 5m));
                // The offer is computed on a separate, identical basket and attached as
                // ExpectedRule, the cashier's choice.
                context.ExpectedRule = DiscountService.Instance.getEnableDiscountRules(Basket(Item(1, 2, 10m), Item(2, 1, 5m)));
                // Unticking the only rule: setEffectDiscountRules still marks it Effect, but
                // Calculate leaves it out and the total stays 25.
                context.ExpectedRule.ExpectedRuleItems[0].Selected = false;

                DiscountService.Instance.setEffectDiscountRules(context);
                DiscountResult result = Calculate(context);

                ExpectedMatchingRuleItem item = context.ExpectedRule.ExpectedRuleItems[0];
                Assert.False(item.Selected);
                Assert.True(item.Effect); // could still be chosen
                Assert.Equal(25m, result.getTotalMoney(null));
            }
        }

        [Fact]
        public void ListsCombinationPlans()
        {
            using (var db = new CheckoutDb())
            {
                db.ProductDiscount();
                DiscountContext context = Basket(Item(1, 2, 10m), Item(2, 1, 5m));
                context.ExpectedRule = DiscountService.Instance.getEnableDiscountRules(Basket(Item(1, 2, 10m), Item(2, 1, 5m)));

                // With only rule 501 there is a single plan, priced at 21.
                List<CombineResult> plans = DiscountSelector.Instance.getCombineExpectedRules(context);

                Assert.Equal(21m, Assert.Single(plans).TotalMoney);
            }
        }

        /// <summary>
        /// Point rules: 100 points are worth 1 of money, usable up to 100 percent. The customer has
        /// 500 points, worth 500 / 100 = 5.
        /// </summary>
        private static DiscountContext PointsBasket(CheckoutDb db)
        {
            db.Insert("customerpointrule", new { uid = 1801, userId = UserId, enablePointExchange = 1, pointExchangeType = 1, pointExchangeAmount = 100, amountToExchange = 1, maxPercentage = 100 });
            db.Insert("customerpointexchangeamount", new { uid = 1811, userId = UserId, pointExchangeAmount = 100, amountToExchange = 1, maxPercentage = 100 });
            DiscountContext context = Basket(Item(1, 2, 10m));
            context.Customer.Uid = 7;
            context.Customer.Point = 500;
            context.ApplyCustomerPoint = true;
            return context;
        }

        [Fact]
        public void UsesCustomerPointsAsMoney()
        {
            using (var db = new CheckoutDb())
            {
                // All 500 points are used against a 20 basket, deducting 5, well inside the 100
                // percent cap.
                CustomerPointUseResult used = DiscountService.Instance.getCustomerPointUseResult(DiscountModelType.CUSTOMER_POINT_EXCHANGE_MONEY, PointsBasket(db));

                Assert.Equal(500m, used.UsePoint);
                Assert.Equal(5m, used.DeductMoney);
            }
        }

        [Fact]
        public void ValuesCustomerPoints()
        {
            using (var db = new CheckoutDb())
            {
                // Same setup, asking only for the money value of the points: 5.
                Assert.Equal(5m, DiscountService.Instance.getExchangeMoneyByCustomerPoint(PointsBasket(db)));
            }
        }

        [Fact]
        public void ListsPromotionRulesAvailableOnADay()
        {
            using (var db = new CheckoutDb())
            {
                db.ProductDiscount();
                // Rule 502 ended in 2020 and rule 503 is disabled, so only 501 is listed as
                // available today.
                db.Insert("promotionrule", new { uid = 502, type = "PromotionGift", enable = 1, name = "last year", startDatetime = "2020-01-01 00:00:00", endDatetime = "2020-12-31 23:59:59" });
                db.Insert("promotionrule", new { uid = 503, type = "PromotionGift", enable = 0, name = "disabled", startDatetime = "2020-01-01 00:00:00", endDatetime = "2099-12-31 23:59:59" });

                List<PromotionRule> rules = DiscountService.Instance.getAvailablePromotionRules(UserId, DateTime.Now);

                Assert.Equal("P1 80%", Assert.Single(rules).Name);
            }
        }

        [Fact]
        public void AppliesMembersPassProduct()
        {
            using (var db = new CheckoutDb())
            {
                // Pass 1 costs 80 for 10 uses of product 1; customer 7 owns it with 10 uses left.
                db.Insert("passproduct", new { uid = 1, userId = UserId, description = "10 x P1", enable = 1, price = 80, productUid = 1, times = 10 });
                db.Insert("customerpassproduct", new { uid = 11, userId = UserId, customerUid = 7, passProductUid = 1, availableTimes = 10, buyDate = "2024-01-01 00:00:00" });
                DiscountContext context = Basket(Item(1, 2, 10m));
                context.Customer.Uid = 7;
                context.ApplyPassProduct = true;

                IList<PassProduct> passes = DiscountService.Instance.getAvailablePassProducts(context);
                DiscountResult result = Calculate(context);

                Assert.Equal(1, Assert.Single(passes).Uid);
                // 16 equals two uses at the pass's 80 / 10 = 8 per use.
                Assert.Equal(16m, result.getTotalMoney(null));
            }
        }

        [Fact]
        public void ReadsCouponProductsAndDefinitions()
        {
            using (var db = new CheckoutDb())
            {
                // The coupon's daily window is stored as time strings; 21:30:00 is read back as
                // the TimeSpan 21:30.
                db.Insert("promotioncoupon", new { uid = 81, userId = UserId, name = "combo coupon", enable = 1, startDate = "2020-01-01 00:00:00", endDate = "2099-12-31 23:59:59", avaliableBeginTime = "09:00:00", avaliableEndTime = "21:30:00" });
                db.Rule(801, "PromotionCombo", "combo", 81, 1);
                db.Insert("promotioncombo", new { uid = 31, promotionRuleUid = 801, productUid = 1 });
                db.Insert("promotioncombo", new { uid = 32, promotionRuleUid = 801, productUid = 2 });

                // The product uids come from the combo rows of rule 801, which is linked to coupon
                // 81; they are sorted before comparing.
                IList<long?> products = DiscountService.Instance.getPromotionProductUids(UserId, 81);
                // An empty basket is enough to read the coupon definition together with its rule.
                IList<PromotionCoupon> coupons = DiscountService.Instance.getPromotionCoupons(Basket(), new List<long> { 81 });

                Assert.Equal(new long?[] { 1, 2 }, products.OrderBy(p => p));
                PromotionCoupon coupon = Assert.Single(coupons);
                Assert.Equal("combo coupon", coupon.Name);
                Assert.Equal(new TimeSpan(21, 30, 0), coupon.AvaliableEndTime);
                Assert.Equal(801, coupon.PromotionRule.Uid);
            }
        }

        [Fact]
        public void SplitsPaymentOverShoppingCard()
        {
            using (var db = new CheckoutDb())
            {
                db.Insert("shoppingcardrule", new { uid = 31, userId = UserId, name = "card", enable = 1 });
                DiscountContext context = Basket(Item(1, 2, 10m));
                // Balance 15 against a 20 basket; the category 1 basis matches every CheckoutDb
                // item, so the card pays its whole 15.
                var card = new ShoppingCard { Uid = 1, ShoppingCardRuleUid = 31, Balance = 15m };
                card.addShoppingCardBasis(new ShoppingCardBasis { CategoryUid = 1 });
                context.DiscountCredential.addShoppingCard(card);
                context.DiscountCredential.ApplyShoppingCard = true;

                Calculate(context).getShoppingCardUseMoney();

                // The card's rule name is filled in from shoppingcardrule row 31 during
                // calculation.
                Assert.Equal("card", card.ShoppingCardRule.Name);
                Assert.Equal(15m, card.RealUseAmount);
            }
        }

        [Fact]
        public void SplitsPaymentOverPrepaidCard()
        {
            using (new CheckoutDb())
            {
                DiscountContext context = Basket(Item(1, 2, 10m));
                // Balance 12 against 20, so RealUseAmount stops at the balance.
                var card = new PrepaidCard { Uid = 1, RuleUid = 41, Balance = 12m, PrepaidCardRule = new PrepaidCardRule { Uid = 41 } };
                context.DiscountCredential.addPrepaidCard(card);

                Calculate(context).getPrepaidCardUseMoney();

                Assert.Equal(12m, card.RealUseAmount);
            }
        }

        [Fact]
        public void RewardsCustomerPoints()
        {
            using (var db = new CheckoutDb())
            {
                // Reward type 2 with amountExchangePoint 1: the 20 spent on a point-earning item
                // (IsPoint 1) gives 20 points.
                db.Insert("customerpointrule", new { uid = 1801, userId = UserId, enablePointReward = 1, pointRewardType = 2, amountExchangePoint = 1 });
                BasketItem item = Item(1, 2, 10m);
                item.IsPoint = 1;
                item.Barcode = "P1";
                DiscountContext context = Basket(item);
                context.Customer.Uid = 7;

                Assert.Equal(20m, Calculate(context).CustomerRewardPoint);
            }
        }

        [Fact]
        public void PrintsRewardCoupon()
        {
            using (var db = new CheckoutDb())
            {
                // Printable coupon 82 with 8-character codes. Its rule 811 has no cash-back rows,
                // and calculating this basket punches a new coupon for it.
                db.Insert("promotioncoupon", new { uid = 82, userId = UserId, name = "next visit", enable = 1, printable = 1, codeLength = 8, startDate = "2020-01-01 00:00:00", endDate = "2099-12-31 23:59:59" });
                db.Rule(811, "PromotionCashBack", "reward coupon", 82, 1);

                Coupon punched = Calculate(Basket(Item(1, 2, 10m))).PunchCoupon;

                Assert.Equal(82, punched.PromotionCoupon.Uid);
                Assert.Equal(8, punched.Code.Length);
            }
        }

        [Theory]
        [InlineData(2, 1)]
        [InlineData(3, 0)]
        public void MatchesSceneMarketingByPayMethod(int payMethodCode, int matches)
        {
            using (var db = new CheckoutDb())
            {
                // Pay methods "1,2": paying with code 2 matches the single basket line, while code
                // 3 matches none.
                db.Insert("scenemarketingrule", new { uid = 1401, userId = UserId, enable = 1, startDatetime = "2020-01-01 00:00:00", endDatetime = "2099-12-31 23:59:59", isIncludeAll = 1, couponNotAllow = 0, payMethodCode = "1,2" });
                DiscountContext context = Basket(Item(1, 2, 10m));
                context.Paymethods.Add(new Paymethod { Code = payMethodCode, Amount = 20m });

                SceneMarketingRuleMatchResult matched = Calculate(context).DiscountOptimization.SceneMarketingRuleMatchedBasketItems;

                Assert.Equal(matches, matched.Items.Count);
            }
        }

        [Fact]
        public void AnalysesDiscountsForTheReceipt()
        {
            using (var db = new CheckoutDb())
            {
                db.ProductDiscount();
                DiscountContext context = Basket(Item(1, 2, 10m), Item(2, 1, 5m));

                // The analysor reads both the context and its result; here it reports one entry,
                // P1 80% saving 4.
                List<DiscountAnalysis> analyses = new DiscountAnalysor(context, Calculate(context)).analyze();

                DiscountAnalysis analysis = Assert.Single(analyses);
                Assert.Equal("P1 80%", analysis.ActivityName);
                Assert.Equal(4m, analysis.DiscountAmount);
            }
        }

        [Fact]
        public void GroupsReceiptLinesPerPromotion()
        {
            using (var db = new CheckoutDb())
            {
                db.ProductDiscount();
                DiscountResult result = Calculate(Basket(Item(1, 2, 10m), Item(2, 1, 5m)));

                IList<BasketItemDiscountGroup> groups = new DiscountBuilder(result).BasketItemDiscountGroupsAfterDiscountApplied;

                // Only the group carrying rule 501 is checked; groups without a rule fail the null
                // test.
                BasketItemDiscountGroup group = groups.Single(g => g.PromotionRule != null && g.PromotionRule.PromotionRule.Uid == 501);
                // SPLIT yields two entries for the 2 × P1 line; MERGE yields one entry with
                // quantity 2.
                Assert.Equal(2, group.getBasketItemDiscounts(BasketItemDiscountMergeType.SPLIT).Count);
                Assert.Equal(2m, Assert.Single(group.getBasketItemDiscounts(BasketItemDiscountMergeType.MERGE)).Quantity);
            }
        }

        [Theory]
        [InlineData("PromotionProductDiscount", 21)]
        [InlineData("PromotionGradientDiscount", 22.5)]
        public void FollowsMerchantSettlementOrder(string first, double expected)
        {
            using (var db = new CheckoutDb())
            {
                db.ProductDiscount();
                db.Rule(502, "PromotionGradientDiscount", "3 items 90%");
                db.Insert("promotiongradientdiscount", new { uid = 711, promotionRuleUid = 502, discountType = 0, preferentialType = 0 });
                db.Insert("promotiongradientdiscountitem", new { uid = 712, promotionGradientDiscountUid = 711, requireQuantity = 3, discount = 90 });
                // The other kind gets priority 4, and the first kind gets 5.
                string second = first == "PromotionGradientDiscount" ? "PromotionProductDiscount" : "PromotionGradientDiscount";
                db.Insert("settlementruleselect", new { uid = 1511, userId = UserId, priority = 5, discountName = first, discountType = first });
                db.Insert("settlementruleselect", new { uid = 1512, userId = UserId, priority = 4, discountName = second, discountType = second });

                DiscountResult result = Calculate(Basket(Item(1, 2, 10m), Item(2, 1, 5m)));

                // Each case expects the first kind's own total, 21 or 22.5, so the lower-priority
                // rule adds nothing on top here.
                Assert.Equal((decimal)expected, result.getTotalMoney(null));
            }
        }

        /// <summary>
        /// One cookie (product 2) free per two teas (product 1, at 15). With no tea the cookie
        /// costs 3.80. With two teas and three cookies: 30 + 11.40 − 3.80 = 37.60, so only one
        /// cookie is free.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 3.80)]
        [InlineData(2, 3, 37.60)]
        public void GrantsGiftOnlyAsOftenAsTheRequiredProductsAllow(int tea, int cookies, double expected)
        {
            using (var db = new CheckoutDb())
            {
                db.Rule(1, "PromotionGift", "2 tea, 1 cookie");
                db.Insert("promotiongift", new { uid = 11, promotionRuleUid = 1, basketProductsAndCount = "1:2", giftProductsAndCount = "2:1" });
                var items = new List<BasketItem>();
                if (tea > 0) items.Add(Item(1, tea, 15m));
                items.Add(Item(2, cookies, 3.80m));

                Assert.Equal((decimal)expected, Calculate(Basket(items.ToArray())).getTotalMoney(null));
            }
        }

        /// <summary>
        /// Lines are 2 × product 21 at 15, a second line and one mug, product 26 at 6. Threshold
        /// 30: 30 + 12 + 6 = 48, the other lines make 42, and the mug costs 2, giving 44. Threshold
        /// 50 is not met, so the total is 48 with the mug at 6. Threshold 0 with the mug and two of
        /// product 24 redeemed together for 5: 30 + 5 = 35, and the mug gets 6 / 13.60 × 5 ≈ 2.21.
        /// </summary>
        [Theory]
        [InlineData(30, "26:1", 2, 22, 44.00, 2.00)]
        [InlineData(50, "26:1", 2, 22, 48.00, 6.00)]
        [InlineData(0, "26:1|24:2", 5, 24, 35.00, 2.21)]
        public void RedeemsProductsWhenTheOtherSpendMeetsTheThreshold(int requireTotalAmount, string redemptionProductsAndCount, int redemptionPrice, long second, double expected, double mug)
        {
            using (var db = new CheckoutDb())
            {
                db.Rule(1, "PromotionProductRedemption", "mug for less");
                db.Insert("promotionproductredemption", new { uid = 11, promotionRuleUid = 1, requireTotalAmount, redemptionPrice, redemptionProductsAndCount });
                DiscountContext context = Basket(Item(21, 2, 15m), second == 22 ? Item(22, 1, 12m) : Item(24, 2, 3.80m), Item(26, 1, 6m));

                DiscountResult result = Calculate(context);

                Assert.Equal((decimal)expected, result.getTotalMoney(null));
                // The mug's own line after discount shows how the redemption price was shared.
                Assert.Equal((decimal)mug, result.DiscountBasketItems.Single(b => b.ProductUid == 26).getTotalMoney(null));
            }
        }
    }
}
