/*
 * Picks at most one promotion coupon to issue for a finished discount calculation and stores it on
 * the shared DiscountResult. punch first checks whether a reward is allowed at all. It then
 * fetches the candidate coupons, orders them with PromotionCouponComparer, and walks them in that
 * order until one passes every eligibility check. buildCoupon gives that coupon a random numeric
 * code. If nothing qualifies, PunchCoupon is left as it was.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.util;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.data;

namespace cn.dalrerio.peltalin.checkout.discount
{
    class CouponPuncher
    {
        private DiscountResult discountResult;

        /// <summary>
        /// The alphabet is digits only, so every generated coupon code consists of the characters 0
        /// to 9.
        /// </summary>
        private RandomString randomString = new RandomString("0123456789");

        public CouponPuncher(DiscountResult discountResult)
        {
            this.discountResult = discountResult;
        }

        public virtual void punch()
        {
            if (!canRewardCoupon())
            {
                return;
            }

            IList<PromotionCoupon> punchableCoupons = DiscountService.Instance.getPromotionCoupons(discountResult.DiscountContext,
                    new List<long>());
            if (punchableCoupons.Count <= 0)
            {
                return;
            }

            sortPromotionCoupons(punchableCoupons);
            // Amount-gated coupons are compared against this total, and a null RequiredAmount
            // counts as 0. If the total itself is null, decimal.CompareTo(object) returns 1, so
            // every amount-gated coupon is skipped.
            decimal? totalAmount = discountResult.TotalAmountAfterDiscountAppliedWithAdditionalPrice;

            // Because the list is sorted, the first coupon that passes all checks wins. Example: A
            // needs 100, B needs 50 and C needs no amount; with a total of 80, A is skipped and B
            // is issued.
            foreach (PromotionCoupon promotionCoupon in punchableCoupons)
            {
                // 优惠券未启用
                if (promotionCoupon.Enable == 0)
                {
                    continue;
                }

                // 优惠券已过期
                if (discountResult.DiscountContext.DiscountDate > promotionCoupon.EndDate)
                {
                    continue;
                }

                // 优惠券不打印
                if (promotionCoupon.Printable != (int)PrintableEnum.YES)
                {
                    continue;
                }

                //优惠券打印需要金额不足，跳过
                if (promotionCoupon.PrintingRequireAmount == (int)YesOrNoEnum.YES
                        && promotionCoupon.RequiredAmount.GetValueOrDefault().CompareTo(totalAmount) > 0)
                {
                    continue;
                }

                // 优惠券打印需要会员，跳过
                if (promotionCoupon.PrintingRequireCustomer == (int)YesOrNoEnum.YES
                        && discountResult.DiscountContext.Customer.Uid <= 0)
                {
                    continue;
                }

                Coupon coupon = buildCoupon(promotionCoupon);
                discountResult.PunchCoupon = coupon;
                // Stopping here means one result never gets more than one coupon.
                break;
            }
        }

        private void sortPromotionCoupons(IList<PromotionCoupon> promotionCoupons)
        {
            ((List<PromotionCoupon>)promotionCoupons).Sort(new PromotionCouponComparer(promotionCoupons));
        }

        private bool CouponApplied
        {
            get
            {
                return discountResult.DiscountContext.DiscountCredential.Coupons.Count > 0;
            }
        }

        /// <summary>
        /// Without an applied coupon a reward is always allowed; with one, DiscountSwitch decides
        /// per user.
        /// </summary>
        private bool canRewardCoupon()
        {
            if (CouponApplied)
            {
                if (DiscountSwitch.rewardCouponWhenCouponApplied(
                        discountResult.DiscountContext.UserId))
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        private Coupon buildCoupon(PromotionCoupon promotionCoupon)
        {
            Coupon coupon = new Coupon();
            coupon.PromotionCoupon = promotionCoupon;
            // The code length comes from the coupon definition, so a CodeLength of 8 yields eight
            // random digits.
            string code = randomString.nextString(promotionCoupon.CodeLength);
            coupon.Code = code;
            return coupon;
        }

        /// <summary>
        /// Puts amount-gated coupons first, from the highest required amount to the lowest; the
        /// others follow by end date, earliest first. Ties fall back to each coupon's position in
        /// the original list, which makes the order deterministic even though List.Sort is not
        /// stable.
        /// </summary>
        private class PromotionCouponComparer : IComparer<PromotionCoupon>
        {

            private IDictionary<PromotionCoupon, int> promotionCouponDict;

            /// <summary>
            /// This must be built from the unsorted list, because Compare uses these indexes as the
            /// final tiebreaker.
            /// </summary>
            public PromotionCouponComparer(IList<PromotionCoupon> promotionCoupons)
            {
                promotionCouponDict = new Dictionary<PromotionCoupon, int>(promotionCoupons.Count);
                for (int i = 0; i < promotionCoupons.Count; i++)
                {
                    promotionCouponDict[promotionCoupons[i]] = i;
                }
            }

            public virtual int Compare(PromotionCoupon l, PromotionCoupon r)
            {
                if (l.PrintingRequireAmount != r.PrintingRequireAmount)
                {
                    if (l.PrintingRequireAmount != (int)YesOrNoEnum.NO)
                    {
                        return -1;
                    }
                    if (r.PrintingRequireAmount != (int)YesOrNoEnum.NO)
                    {
                        return 1;
                    }
                }

                int ret = 0;
                if (l.PrintingRequireAmount != (int)YesOrNoEnum.NO)
                {
                    // Negating CompareTo reverses the order, so a coupon needing 200 sorts before
                    // one needing 50.
                    ret = -1 * l.RequiredAmount.GetValueOrDefault()
                            .CompareTo(r.RequiredAmount.GetValueOrDefault());
                }
                else
                {
                    ret = l.EndDate.CompareTo(r.EndDate);
                }

                if (ret == 0)
                {
                    ret = promotionCouponDict[l] - promotionCouponDict[r];
                }
                return ret;
            }
        }


    }
}
