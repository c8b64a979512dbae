/*
 * Tracks a selected ShoppingCard and the money taken from it. Callers set the amount through the
 * constructor and then increase it with addUseMoney.
 */
using System;
using cn.dalrerio.peltalin.checkout.domain;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class SelectShoppingCard
    {

        private ShoppingCard shoppingCard;

        private Decimal? useMoney = 0m;

        public SelectShoppingCard(ShoppingCard shoppingCard, Decimal? useMoney)
        {
            this.shoppingCard = shoppingCard;
            this.useMoney = useMoney;
        }

        public ShoppingCard ShoppingCard
        {//卡信息
            get { return this.shoppingCard; }
            set { this.shoppingCard = value; }
        }
        public Decimal? UseMoney
        {
            get { return this.useMoney; }
            set { this.useMoney = value; }
        }

        /// <summary>
        /// Uses lifted nullable addition, so if either the current amount or the argument is null,
        /// the result is null, and later additions stay null.
        /// </summary>
        public void addUseMoney(Decimal? useMoney)
        {
            this.useMoney = this.useMoney + useMoney;
        }
    }
}
