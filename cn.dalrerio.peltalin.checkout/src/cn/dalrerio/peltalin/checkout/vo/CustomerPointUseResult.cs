/*
 * Records how a customer's points were spent: the points used, the money they deduct, and the
 * basket items involved. Both amounts start at zero, and the item list starts empty.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class CustomerPointUseResult
    {

        private Decimal? usePoint = Decimal.Zero;

        private Decimal? deductMoney = Decimal.Zero;

        /// <summary>
        /// Created empty so that callers can append items without a null check. The setter accepts
        /// any IList, including null.
        /// </summary>
        private IList<BasketItem> basketItems = new List<BasketItem>();

        public virtual IList<BasketItem> BasketItems
        {
            get { return this.basketItems; }
            set { this.basketItems = value; }
        }
        public virtual Decimal? DeductMoney
        {
            get { return this.deductMoney; }
            set { this.deductMoney = value; }
        }
        public virtual Decimal? UsePoint
        {
            get { return this.usePoint; }
            set { this.usePoint = value; }
        }
    }
}
