/*
 * Records how much of one basket item a promotion uses, along with the discount and credential
 * amounts assigned to that portion. The money getters scale the item's unit prices by the used
 * quantity and round the result through NumberUtil. The exception is a full selection in
 * getUseMoney, which returns the item's own total unchanged.
 */
using System;
using cn.dalrerio.peltalin.checkout.util;
namespace cn.dalrerio.peltalin.checkout.vo
{
    public class SelectBasketItem
    {

        /** items的属性 **/

        /** 评聚商品的营销活动 */
        private Object promotion;

        /** 商品项 */
        private BasketItem basketItem;

        /** 使用数量 */
        private Decimal? useQuantity = (decimal?)0;

        /**折扣金额**/
        private Decimal? discountMoney;

        /**优惠金额**/
        private Decimal? credentialMoney;

        /// <summary>
        /// The given quantity replaces the zero default and may be null.
        /// </summary>
        public SelectBasketItem(BasketItem basketItem, Decimal? useQuantity)
        {
            this.basketItem = basketItem;
            this.useQuantity = useQuantity;
        }

        public virtual Decimal? UseQuantity
        {
            get
            {
                return useQuantity;
            }
            set
            {
                this.useQuantity = value;
            }

        }

        public virtual BasketItem BasketItem
        {
            get
            {
                return basketItem;
            }
            set
            {
                this.basketItem = value;
            }

        }

        public virtual Object Promotion
        {
            get
            {
                return promotion;
            }
            set
            {
                this.promotion = value;
            }

        }

        public virtual Decimal? DiscountMoney
        {
            get
            {
                return discountMoney;
            }
            set
            {
                this.discountMoney = value;
            }

        }

        public virtual Decimal? CredentialMoney
        {
            get
            {
                return credentialMoney;
            }
            set
            {
                this.credentialMoney = value;
            }

        }

        /// <summary>
        /// Lifted addition: a null on either side leaves useQuantity null.
        /// </summary>
        public virtual void addUseQuantity(Decimal? quantity)
        {
            this.useQuantity = this.useQuantity + quantity;
        }

        /**
         * 获取原售金额
         * @return
         */

        public virtual Decimal? getOriginalSellMoney()
        {
            return NumberUtil.getMoneyAfterRound(this.basketItem.SellPrice * this.useQuantity);
        }

        /**
         * 获取优惠售后金额
         * @return
         */
        public virtual Decimal? getDiscountedSellMoney()
        {
            return NumberUtil.getMoneyAfterRound(this.basketItem.getSellPriceAfterDiscount() * this.useQuantity);
        }

        /**
         * 是否全部使用
         * @return
         */
        public bool isUseAll()
        {
            // Reading useQuantity.Value throws InvalidOperationException when the quantity is
            // null. Returns true only when the used quantity equals the item's Quantity exactly.
            return useQuantity.Value.CompareTo(basketItem.Quantity) == 0;
        }

        /**
         * 获取使用的金额
         * @param discountMode
         * @return
         */

        public Decimal? getUseMoney(DiscountMode? discountMode)
        {
            // Example: 2 used of 5 → round(getTotalPrice(mode) × 2). 5 used of 5 →
            // getTotalMoney(mode) returned as is, with no scaling.
            if (isUseAll())
            {
                return basketItem.getTotalMoney(discountMode);
            }
            else
            {
                return NumberUtil.getMoneyAfterRound(basketItem.getTotalPrice(discountMode) * useQuantity);
            }
        }
    }

}
