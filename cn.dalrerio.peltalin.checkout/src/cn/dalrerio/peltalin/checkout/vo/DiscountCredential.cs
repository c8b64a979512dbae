/*
 * Collects the credentials a customer offers at checkout, one list per kind: coupons, cash
 * coupons, shopping cards, prepaid cards and privilege cards, each starting empty. The add methods
 * append and return this so calls can be chained. The remove methods drop the first entry that
 * matches both uid and code, and the get methods return the first card with a given uid or null.
 * The uid-list properties build a new list on every read, one entry per element, with duplicates
 * kept. Two flags record whether cash coupons and shopping cards are to be applied.
 */
using System; 
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class DiscountCredential
    {
        private IList<Coupon> coupons = new List<Coupon>();

        private IList<ShoppingCard> shoppingCards = new List<ShoppingCard>();

        private IList<CashCoupon> cashCoupons = new List<CashCoupon>();

        /// <summary>
        /// Both apply flags default to false; in this class they are only stored and read back
        /// through their properties.
        /// </summary>
        private bool applyCashCoupon = false;

        private bool applyShoppingCard = false;

        private IList<PrepaidCard> prepaidCards = new List<PrepaidCard>();

        private IList<CustomerPrivilegeCard> customerPrivilegeCards = new List<CustomerPrivilegeCard>();

        /// <summary>
        /// Builds a new list on each read, so changing the result does not change the coupons. Two
        /// coupons with the same promotion uid give that uid twice. Each long is converted to
        /// long?, so no entry is null.
        /// </summary>
        public virtual IList<long?> CouponUids
        {
            get
            {
                IList<long?> promotionCouponUids = new List<long?>();

                foreach (Coupon coupon in coupons)
                {
                    promotionCouponUids.Add(coupon.PromotionCouponUid);
                }

                return promotionCouponUids;
            }
        }

        /// <summary>
        /// Setting this replaces the list outright; after a null is set, the add, remove, count and
        /// uid-list members throw a NullReferenceException when they touch the list.
        /// </summary>
        public virtual IList<Coupon> Coupons
        {
            set
            {
                coupons = value;
            }
            get
            {
                return coupons;
            }
        }

        /// <summary>
        /// Appends a new Coupon without looking for one with the same uid and code, so repeated
        /// calls create duplicates, and getCouponSize counts each of them.
        /// </summary>
        public virtual DiscountCredential addCouponCode(long couponUid, String couponCode, DateTime? expiredDate)
        {

            Coupon coupon = new Coupon();
            coupon.Code = couponCode;
            coupon.PromotionCouponUid = couponUid;
            coupon.ExpiredDate = expiredDate;

            coupons.Add(coupon);
            return this;
        }

        /// <summary>
        /// Removes at most the first coupon whose uid and code both match, and returns this whether
        /// or not anything was removed. A coupon that matches the uid but has a null Code throws
        /// when its code is compared.
        /// </summary>
        public virtual DiscountCredential removeCouponCode(long couponUid, String couponCode)
        {

            foreach (Coupon coupon in coupons)
            {
                if (!coupon.PromotionCouponUid.Equals(couponUid))
                {
                    continue;
                }

                if (!coupon.Code.Equals(couponCode))
                {
                    continue;
                }

                coupons.Remove(coupon);
                // Leaving the loop right after Remove is required; continuing a foreach over a
                // list that was just changed throws an InvalidOperationException.
                break;
            }

            return this;
        }

        public virtual IList<CashCoupon> CashCoupons
        {
            set
            {
                cashCoupons = value;
            }
            get
            {
                return cashCoupons;
            }
        }

        /// <summary>
        /// Works like addCouponCode for cash coupons: it appends without a duplicate check and
        /// returns this for chaining.
        /// </summary>
        public virtual DiscountCredential addCashCouponCode(long cashCouponRuleUid, String code, DateTime? expiredDate)
        {

            CashCoupon cashCoupon = new CashCoupon();
            cashCoupon.Code = code;
            cashCoupon.CashCouponRuleUid = cashCouponRuleUid;
            cashCoupon.ExpiredDate = expiredDate;

            cashCoupons.Add(cashCoupon);
            return this;
        }

        /// <summary>
        /// Mirrors removeCouponCode: only the first entry matching both rule uid and code is
        /// removed, and the break after Remove keeps the enumeration from throwing.
        /// </summary>
        public virtual DiscountCredential removeCashCouponCode(long cashCouponRuleUid, String cashCouponCode)
        {

            foreach (CashCoupon cashCoupon in cashCoupons)
            {
                if (!cashCoupon.CashCouponRuleUid.Equals(cashCouponRuleUid))
                {
                    continue;
                }

                if (!cashCoupon.Code.Equals(cashCouponCode))
                {
                    continue;
                }

                cashCoupons.Remove(cashCoupon);
                break;
            }

            return this;
        }

        /// <summary>
        /// Builds a new list per read with one rule uid per cash coupon in list order, so several
        /// coupons under one rule give repeated uids.
        /// </summary>
        public virtual IList<long?> CashCouponRuleUids
        {
            get
            {
                IList<long?> cashCouponRuleUids = new List<long?>();

                foreach (CashCoupon cashCoupon in cashCoupons)
                {
                    cashCouponRuleUids.Add(cashCoupon.CashCouponRuleUid);
                }

                return cashCouponRuleUids;
            }
        }

        public virtual bool ApplyCashCoupon
        {
            set
            {
                this.applyCashCoupon = value;
            }
            get
            {
                return applyCashCoupon;
            }
        }

        /// <summary>
        /// 添加储值卡 </summary>
        /// <param name="shoppingCard"> </param>
        /// <returns> </returns>
        public virtual DiscountCredential addShoppingCard(ShoppingCard shoppingCard)
        {

            shoppingCards.Add(shoppingCard);
            return this;
        }

        public virtual IList<ShoppingCard> ShoppingCards
        {
            set
            {
                shoppingCards = value;
            }
            get
            {
                return shoppingCards;
            }
        }


        /// <summary>
        /// Linear search that returns the first card whose Uid equals the argument, or null when
        /// none does, including when the list is empty.
        /// </summary>
        public virtual ShoppingCard getShoppingCard(long shoppingCardUid)
        {
            foreach (ShoppingCard shoppingCard in shoppingCards)
            {
                if (shoppingCard.Uid == shoppingCardUid)
                {
                    return shoppingCard;
                }
            }
            return null;
        }

        /// <summary>
        /// Each read builds a new list with one entry per shopping card, in list order, with
        /// duplicates kept.
        /// </summary>
        public virtual IList<long?> ShoppingCardRuleUids
        {
            get
            {
                IList<long?> shoppingCardRuleUids = new List<long?>();

                foreach (ShoppingCard shoppingCard in shoppingCards)
                {
                    shoppingCardRuleUids.Add(shoppingCard.ShoppingCardRuleUid);
                }

                return shoppingCardRuleUids;
            }
        }

        public virtual bool ApplyShoppingCard
        {
            set
            {
                this.applyShoppingCard = value;
            }
            get
            {
                return applyShoppingCard;
            }
        }

        /// <summary>
        /// 添加券卡 </summary>
        /// <param name="prepaidCard"> </param>
        /// <returns> </returns>
        public virtual DiscountCredential addPrepaidCard(PrepaidCard prepaidCard)
        {

            prepaidCards.Add(prepaidCard);
            return this;
        }

        public virtual IList<PrepaidCard> PrepaidCards
        {
            set
            {
                prepaidCards = value;
            }
            get
            {
                return prepaidCards;
            }
        }

        /// <summary>
        /// Returns the first prepaid card with a matching Uid, or null when there is none.
        /// </summary>
        public virtual PrepaidCard getPrepaidCard(long prepaidCardUid)
        {
            foreach (PrepaidCard prepaidCard in prepaidCards)
            {
                if (prepaidCard.Uid == prepaidCardUid)
                {
                    return prepaidCard;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads RuleUid from each prepaid card into a new list, one entry per card in list order.
        /// </summary>
        public virtual IList<long?> PrepaidCardRuleUids
        {
            get
            {
                IList<long?> prepaidCardRuleUids = new List<long?>();

                foreach (PrepaidCard prepaidCard in prepaidCards)
                {
                    prepaidCardRuleUids.Add(prepaidCard.RuleUid);
                }

                return prepaidCardRuleUids;
            }
        }

        /// <summary>
        /// 添加券卡 </summary>
        /// <param name="customerPrivilegeCard"> </param>
        /// <returns> </returns>
        public virtual DiscountCredential addCustomerPrivilegeCard(CustomerPrivilegeCard customerPrivilegeCard)
        {

            customerPrivilegeCards.Add(customerPrivilegeCard);

            return this;
        }

        public virtual IList<CustomerPrivilegeCard> CustomerPrivilegeCards
        {
            set
            {
                customerPrivilegeCards = value;
            }
            get
            {
                return customerPrivilegeCards;
            }
        }

        /// <summary>
        /// Returns the first privilege card with a matching uid, or null when there is none.
        /// </summary>
        public virtual CustomerPrivilegeCard getCustomerPrivilegeCard(long customerPrivilegeCardUid)
        {
            foreach (CustomerPrivilegeCard customerPrivilegeCard in customerPrivilegeCards)
            {
                if (customerPrivilegeCard.uid == customerPrivilegeCardUid)
                {
                    return customerPrivilegeCard;
                }
            }
            return null;
        }

        /// <summary>
        /// Counts the coupons whose PromotionCouponUid equals the argument. The lifted == means a
        /// null argument matches nothing and gives 0. Example: coupons with uids 5, 5 and 7 give
        /// getCouponSize(5) = 2.
        /// </summary>
        public virtual int getCouponSize(long? promotionCouponUid)
        {
            int size = 0;
            foreach (Coupon coupon in coupons)
            {
                if (promotionCouponUid == coupon.PromotionCouponUid)
                {
                    size += 1;
                }
            }
            return size;
        }

        /// <summary>
        /// Counts the cash coupons under the given rule uid. It compares with Equals on the
        /// nullable argument, which does not throw when the argument is null. Example: rules 3, 3
        /// and 4 give getCashCouponSize(3) = 2.
        /// </summary>
        public virtual int getCashCouponSize(long? cashCouponRuleUid)
        {
            int size = 0;
            foreach (CashCoupon cashCoupon in cashCoupons)
            {
                if (cashCouponRuleUid.Equals(cashCoupon.CashCouponRuleUid))
                {
                    size += 1;
                }
            }
            return size;
        }
    }

}
