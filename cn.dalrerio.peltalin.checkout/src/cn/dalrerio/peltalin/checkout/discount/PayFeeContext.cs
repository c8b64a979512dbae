/*
 * Holds the working state for splitting a payment across basket items and cards: a private copy of
 * the basket items without customer-pass product discount, plus per-item, per-shopping-card and
 * per-prepaid-card amount maps. The must-amount maps can be replaced through their setters, while
 * the amount and ext maps are only filled in place.
 */
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.discount
{
    using cn.dalrerio.peltalin.checkout.vo;

    public class PayFeeContext
    {

        private IList<BasketItem> basketItems;

        /// <summary>
        /// Map keys rely on BasketItem, ShoppingCard and PrepaidCard equality, so equal objects
        /// share one entry.
        /// </summary>
        private Dictionary<BasketItem, decimal?> basketItemMustAmount = new Dictionary<BasketItem, decimal?>();

        private Dictionary<ShoppingCard, decimal?> shoppingCardMustAmount = new Dictionary<ShoppingCard, decimal?>();

        private Dictionary<PrepaidCard, decimal?> prepaidCardMustAmount = new Dictionary<PrepaidCard, decimal?>();

        private Dictionary<BasketItem, decimal?> basketItemAmount = new Dictionary<BasketItem, decimal?>();

        private Dictionary<ShoppingCard, decimal?> shoppingCardAmount = new Dictionary<ShoppingCard, decimal?>();

        private Dictionary<PrepaidCard, decimal?> prepaidCardAmount = new Dictionary<PrepaidCard, decimal?>();

        private Dictionary<BasketItem, decimal?> basketItemExt = new Dictionary<BasketItem, decimal?>();

		public PayFeeContext(IList<BasketItem> basketItems)
		{
			// Copying leaves the caller's list untouched; items with
			// CUSTOMER_PASS_PRODUCT_DISCOUNT are then removed back to front, so removals do not
			// shift entries still to be checked.
			this.basketItems = new List<BasketItem>(basketItems);
            for (int i = this.basketItems.Count - 1; i >= 0; i--)
            {
                BasketItem basketItem = this.basketItems[i];
                if (basketItem.hasDiscountType(DiscountType.CUSTOMER_PASS_PRODUCT_DISCOUNT))
                {
                    this.basketItems.Remove(basketItem);
                }
            }
        }

        /// <summary>
        /// Returns the internal filtered list itself, so changes made through it affect this
        /// context.
        /// </summary>
        public IList<BasketItem> BasketItems
        {
            get { return this.basketItems; }
        }

        /// <summary>
        /// Setting replaces the map instance; references obtained earlier still point at the old
        /// map.
        /// </summary>
        public virtual Dictionary<BasketItem, decimal?> BasketItemMustAmount
        {
            get { return this.basketItemMustAmount; }
            set { this.basketItemMustAmount = value; }
        }

        public virtual Dictionary<ShoppingCard, decimal?> ShoppingCardMustAmount
        {
            get { return this.shoppingCardMustAmount; }
            set { this.shoppingCardMustAmount = value; }
        }

        public virtual Dictionary<PrepaidCard, decimal?> PrepaidCardMustAmount
        {
            get { return this.prepaidCardMustAmount; }
            set { this.prepaidCardMustAmount = value; }
        }

        public virtual Dictionary<BasketItem, decimal?> BasketItemAmount
        {
            get { return this.basketItemAmount; }
        }

        public virtual Dictionary<ShoppingCard, decimal?> ShoppingCardAmount
        {
            get { return this.shoppingCardAmount; }
        }

        public virtual Dictionary<PrepaidCard, decimal?> PrepaidCardAmount
        {
            get { return this.prepaidCardAmount; }
        }

        public virtual Dictionary<BasketItem, decimal?> BasketItemExt
        {
            get { return this.basketItemExt; }
        }

    }

}
