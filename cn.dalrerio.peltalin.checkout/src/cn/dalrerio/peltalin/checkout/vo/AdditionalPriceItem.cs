/*
 * Describes one added-price entry: a key, unit price, quantity and discount flag, plus the price
 * and money left after discount. initDiscounted seeds the discounted values from price and
 * quantity, so later discount steps start from the full amount. getMatchKey joins key, price and
 * flag into a cached string that lets equal entries be matched quickly. Clone returns a shallow
 * copy that keeps that cached string.
 */
namespace cn.dalrerio.peltalin.checkout.vo
{
    using cn.dalrerio.peltalin.checkout.domain;
    using cn.dalrerio.peltalin.checkout.util;
    using System;
    using System.Text;

    /// <summary>
    /// 加价项的定义
    /// </summary>
    [Serializable]
    public class AdditionalPriceItem : ICloneable
    {

        /// <summary>
        /// 记录是否享受折扣的标志
        /// </summary>
        private bool enjoyDiscount = false;

        /// <summary>
        /// 匹配键
        /// </summary>
        private string matchKey;


        /// <summary>
        /// 价格(元)
        /// </summary>
        private System.Nullable<decimal> price;

        /// <summary>
        /// 键
        /// </summary>
        private string key;

        /// <summary>
        /// 数量(物料数量)
        /// </summary>
        private System.Nullable<decimal> quantity;

        /// <summary>
        /// 折后价格
        /// </summary>
        private System.Nullable<decimal> discountedPrice;

        /// <summary>
        /// 折后金额
        /// </summary>
        private System.Nullable<decimal> discountedMoney;

        /// <summary>
        /// get; 获取数量(物料数量)
        /// set; 设置数量(物料数量)
        /// </summary>
        public virtual System.Nullable<decimal> Quantity
        {
            get
            {
                return this.quantity;
            }

            set
            {
                this.quantity = value;
            }
        }

        /// <summary>
        /// get; 获取折后金额
        /// set; 设置折后金额
        /// </summary>
        public virtual System.Nullable<decimal> DiscountedMoney
        {
            get
            {
                return this.discountedMoney;
            }

            set
            {
                this.discountedMoney = value;
            }
        }

        /// <summary>
        /// get; 获取折后价格
        /// set; 设置折后价格
        /// </summary>
        public virtual System.Nullable<decimal> DiscountedPrice
        {
            get
            {
                return this.discountedPrice;
            }

            set
            {
                this.discountedPrice = value;
            }
        }

        /// <summary>
        /// get; 获取价格(元)
        /// set; 设置价格(元)
        /// </summary>
        public virtual System.Nullable<decimal> Price
        {
            get
            {
                return this.price;
            }

            set
            {
                this.price = value;
            }
        }

        /// <summary>
        /// get; 获取是否享受折扣的标志
        /// set; 设置是否享受折扣的标志
        /// </summary>
        public virtual bool EnjoyDiscount
        {
            get
            {
                return this.enjoyDiscount;
            }

            set
            {
                this.enjoyDiscount = value;
            }
        }

        /// <summary>
        /// get; 获取键
        /// set; 设置键
        /// </summary>
        public virtual string Key
        {
            get
            {
                return this.key;
            }

            set
            {
                this.key = value;
            }
        }

        /// <summary>
        /// 创建当前对象的副本
        /// </summary>
        /// <returns>拷贝一个副本</returns>
        public object Clone()
        {
            // Every field is copied, the cached match key included, so a clone whose Key, Price or
            // EnjoyDiscount is then changed still returns the old key.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// 初始化数量、折后价格与折后金额
        /// </summary>
        /// <param name="quantity">数量</param>
        public virtual void initDiscounted(decimal? quantity)
        {
            // The discounted price starts equal to the list price, and the money is price times
            // quantity rounded by NumberUtil; for price 2.5 and quantity 3 the unrounded product
            // is 7.5. If price or quantity is null, the product passed in is null.
            this.quantity = quantity;
            this.discountedPrice = this.price;
            this.discountedMoney = NumberUtil.getMoneyAfterRound(this.price * quantity);
        }

        /// <summary>
        /// 获取匹配键，主要用于提高匹配效率
        /// </summary>
        /// <returns>匹配键</returns>
        public string getMatchKey()
        {
            // Built only once: Key, Price or EnjoyDiscount set after the first call are not
            // reflected, so set them beforehand.
            if (this.matchKey == null)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(this.key).Append(";");
                // A null price appends nothing, giving a key such as "a;;False;"; a price of 3.5
                // with discount on gives "a;3.5;True;", with the number in the current culture's
                // format.
                builder.Append(this.price).Append(";");
                builder.Append(this.enjoyDiscount).Append(";");

                this.matchKey = builder.ToString();
            }

            return this.matchKey;
        }
    }
}
