/*
 * Carries the inputs one pricing run uses: coupon codes already used, payment methods, basket
 * items, the discount date, the user and the shop-type flags. It only stores values; no logic here
 * reads them.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.domain
{
    /**
     * 传递运算时使用的场景信息，包含已使用的优惠券、支付方式、商品、折扣日期、用户及适用门店。
     *
     */
    public class SceneMarketingRuleContext
    {
        /// <summary>
        /// The three collections start empty, so readers can iterate them without null checks
        /// unless a setter assigns null.
        /// </summary>
        private IList<string> usedCouponCodes = new List<string>();

        private IList<Paymethod> paymethods = new List<Paymethod>();

        private IList<BasketItem> basketItems = new List<BasketItem>();

        /// <summary>
        /// Holds default(DateTime), which is DateTime.MinValue, until DiscountDate is set.
        /// </summary>
        private System.DateTime discountDate;

        private int? userId = null;

        /// <summary>
        /// Nullable, so "not set" stays distinct from false.
        /// </summary>
        private bool? forRShop = null;

        private bool? forEShop = null;

        public virtual IList<Paymethod> Paymethods
        {
            get { return paymethods; }
            set { paymethods = value; }
        }

        public virtual bool? ForEShop
        {
            get { return forEShop; }
            set { forEShop = value; }
        }

        public virtual bool? ForRShop
        {
            get { return forRShop; }
            set { forRShop = value; }
        }

        public virtual IList<string> UsedCouponCodes
        {
            get { return usedCouponCodes; }
            set { usedCouponCodes = value; }
        }

        public virtual IList<BasketItem> BasketItems
        {
            get { return basketItems; }
            set { basketItems = value; }
        }

        public virtual System.DateTime DiscountDate
        {
            get { return discountDate; }
            set { discountDate = value; }
        }

        public virtual int? UserId
        {
            get { return userId; }
            set { userId = value; }
        }
    }
}
