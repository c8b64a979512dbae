namespace cn.dalrerio.peltalin.checkout.vo
{
    using System.Collections.Generic;

    /// <summary>
    /// 购物车（包含购物车列表）
    /// </summary>
    public class Basket
    {
        /// <summary>
        /// 购物车列表
        /// </summary>
        private IList<BasketItem> basketItems = new List<BasketItem>();

        /// <summary>
        /// get; 获取购物车列表
        /// set; 设置购物车列表
        /// </summary>
        public virtual IList<BasketItem> BasketItems
        {
            get
            {
                // The list starts empty, not null, but the setter accepts null, so callers that
                // replace the list must not pass null if others iterate it.
                return this.basketItems;
            }

            set
            {
                this.basketItems = value;
            }
        }
    }
}
