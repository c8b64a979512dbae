/*
 * Collects what one matched promotion consumes: basket item quantities, shopping card money and
 * pass product use times. Each is kept in a SortData keyed by the item, card or product, alongside
 * a use count and related sub-promotions. The add methods fold a second entry for the same key
 * into the first instead of adding a row. Every getter sums this promotion's own entries, then
 * those of each direct sub-item by reading its collections directly, so sub-items of sub-items are
 * never counted. Decimal sums start at zero and turn null if any added amount is null.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using cn.dalrerio.peltalin.checkout.domain;
namespace cn.dalrerio.peltalin.checkout.vo
{
    public class SelectPromotion
    {
        /** 满足条件的营销活动 */

        private Object promotion;

        /** 使用次数 */

        private int useCount = 0;

        /** 商品类型 */

        private SortData<BasketItem, SelectBasketItem> selectBasketItems = new SortData<BasketItem, SelectBasketItem>();

        /** 支持的储值卡类型信息 */

        private SortData<ShoppingCard, SelectShoppingCard> selectShoppingCards = new SortData<ShoppingCard, SelectShoppingCard>();

        /** 支持的通票类型信息 */

        private SortData<PassProduct, SelectPassProduct> selectPassProducts = new SortData<PassProduct, SelectPassProduct>();

        /** 关联使用营销活动，比如转换后的优惠券商品的营销活动 */

        private IList<SelectPromotion> subItems = new List<SelectPromotion>();

        /// <summary>
        /// The use count starts at zero and all collections start empty.
        /// </summary>
        public SelectPromotion(Object promotion)
        {
            this.promotion = promotion;
        }

        public SelectPromotion(Object promotion, int useCount)
        {
            this.promotion = promotion;
            this.useCount = useCount;
        }

        /// <summary>
        /// Lists only this promotion's own rows; sub-item rows are reached through SubItems or the
        /// aggregate getters.
        /// </summary>
        public virtual IList<SelectBasketItem> SelectBasketItems
        {
            get
            {
                return selectBasketItems.getDatas();
            }

        }

        public virtual IList<SelectShoppingCard> SelectShoppingCards
        {
            get
            {
                return selectShoppingCards.getDatas();
            }

        }

        public virtual IList<SelectPassProduct> SelectPassProducts
        {
            get
            {
                return selectPassProducts.getDatas();
            }

        }

        public virtual int UseCount
        {
            get
            {
                return useCount;
            }
            set
            {
                this.useCount = value;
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

        public virtual IList<SelectPromotion> SubItems
        {
            get
            {
                return subItems;
            }
            set
            {
                this.subItems = value;
            }

        }

        /// <summary>
        /// Adds to the count. UseCount is independent of the basket quantities and is not changed
        /// by addSelectBasketItem.
        /// </summary>
        public virtual void addUseCount(int useCount)
        {
            this.useCount += useCount;
        }

        /// <summary>
        /// The first SelectBasketItem for a basket item is stored as that very object, and later
        /// calls add their UseQuantity into it. The caller's first instance therefore changes in
        /// place, and later instances are not kept. Example: add 2 of A, then 1 of A → one row for
        /// A with quantity 3.
        /// </summary>
        public virtual void addSelectBasketItem(SelectBasketItem tgSelectBasketItem)
        {
            SelectBasketItem selectBasketItem = selectBasketItems.getData(tgSelectBasketItem.BasketItem);
            if (selectBasketItem == null)
            {
                selectBasketItems.addData(tgSelectBasketItem.BasketItem, tgSelectBasketItem);
            }
            else
            {
                selectBasketItem.addUseQuantity(tgSelectBasketItem.UseQuantity);
            }
        }

        /// <summary>
        /// Same merge as addSelectBasketItem, keyed by ShoppingCard and adding UseMoney into the
        /// stored row.
        /// </summary>
        public virtual void addSelectShoppingCard(SelectShoppingCard tgSelectShoppingCard)
        {
            SelectShoppingCard selectShoppingCard = selectShoppingCards.getData(tgSelectShoppingCard.ShoppingCard);
            if (selectShoppingCard == null)
            {
                selectShoppingCards.addData(tgSelectShoppingCard.ShoppingCard, tgSelectShoppingCard);
            }
            else
            {
                selectShoppingCard.addUseMoney(tgSelectShoppingCard.UseMoney);
            }
        }

        /// <summary>
        /// Same merge, keyed by PassProduct and adding UseTimes into the stored row.
        /// </summary>
        public virtual void addSelectPassProduct(SelectPassProduct tgSelectPassProduct)
        {
            SelectPassProduct selectPassProduct = selectPassProducts.getData(tgSelectPassProduct.PassProduct);
            if (selectPassProduct == null)
            {
                selectPassProducts.addData(tgSelectPassProduct.PassProduct, tgSelectPassProduct);
            }
            else
            {
                selectPassProduct.addUseTimes(tgSelectPassProduct.UseTimes);
            }
        }

        /**
         * 获取商品使用的数量
         * 
         * @param basketItem
         * @return
         */

        public virtual Decimal? getUseQuantity(BasketItem basketItem)
        {
            // Starts from zero, so an item used nowhere returns 0 rather than null.
            Decimal? useQuantity = Decimal.Zero;
            SelectBasketItem selectBasketItem = this.selectBasketItems.getData(basketItem);
            if (selectBasketItem != null)
            {
                useQuantity = useQuantity + selectBasketItem.UseQuantity;
            }
            // Example: this promotion uses 2 of item A and one sub-item uses 1 of A → 3.
            foreach (SelectPromotion subItem in subItems)
            {
                selectBasketItem = subItem.selectBasketItems.getData(basketItem);
                if (selectBasketItem != null)
                {
                    useQuantity = useQuantity + selectBasketItem.UseQuantity;
                }
            }
            return useQuantity;
        }

        /**
         * 获取各个储值卡使用的金额
         * 
         * @param shoppingCard
         * @return
         */

        public virtual Decimal? getUseMoneyInShoppingCard(ShoppingCard shoppingCard)
        {
            // A card used nowhere gives 0; a null UseMoney on a found row makes the result null.
            Decimal? useMoney = Decimal.Zero;
            SelectShoppingCard selectShoppingCard = this.selectShoppingCards.getData(shoppingCard);
            if (selectShoppingCard != null)
            {
                useMoney = useMoney + selectShoppingCard.UseMoney;
            }
            foreach (SelectPromotion subItem in subItems)
            {
                selectShoppingCard = subItem.selectShoppingCards.getData(shoppingCard);
                if (selectShoppingCard != null)
                {
                    useMoney = useMoney + selectShoppingCard.UseMoney;
                }
            }
            return useMoney;
        }

        /**
         * 获取使用通票的次数
         * 
         * @param passProduct
         * @return
         */

        public virtual int getUseTimesInPassProduct(PassProduct passProduct)
        {
            // Integer counter, so unlike the decimal getters there is no null case; a pass product
            // used nowhere gives 0.
            int useTimes = 0;
            SelectPassProduct selectPassProduct = this.selectPassProducts.getData(passProduct);
            if (selectPassProduct != null)
            {
                useTimes += selectPassProduct.UseTimes;
            }

            // Reads each direct sub-item's private field, which C# allows within the same class,
            // instead of calling its getter, so deeper sub-items are not included.
            foreach (SelectPromotion subItem in subItems)
            {
                selectPassProduct = subItem.selectPassProducts.getData(passProduct);
                if (selectPassProduct != null)
                {
                    useTimes += selectPassProduct.UseTimes;
                }
            }

            return useTimes;
        }

        /**
         * 获取所有商品的总使用个数
         * 
         * @return
         */

        public virtual Decimal? getTotalUseQuantity()
        {
            // Adds quantities across all basket items regardless of which product they belong to.
            // Example: 2 of A plus 3 of B here and 1 of A in a sub-item → 6.
            Decimal? useQuantity = Decimal.Zero;
            foreach (SelectBasketItem selectBasketItem in this.selectBasketItems.getDatas())
            {
                useQuantity = useQuantity + selectBasketItem.UseQuantity;
            }
            foreach (SelectPromotion subItem in subItems)
            {
                foreach (SelectBasketItem selectBasketItem in subItem.selectBasketItems.getDatas())
                {
                    useQuantity = useQuantity + selectBasketItem.UseQuantity;
                }
            }
            return useQuantity;
        }

        /**
         * 获取储值卡总使用金额
         * 
         * @return
         */

        public virtual Decimal? getTotalUseMoneyInShoppingCard()
        {
            Decimal? useMoney = Decimal.Zero;
            // Every card's used money is added together, own rows first and then each direct
            // sub-item's rows.
            foreach (SelectShoppingCard selectShoppingCard in this.selectShoppingCards.getDatas())
            {
                useMoney = useMoney + selectShoppingCard.UseMoney;
            }
            foreach (SelectPromotion subItem in subItems)
            {
                foreach (SelectShoppingCard selectShoppingCard in subItem.selectShoppingCards.getDatas())
                {
                    useMoney = useMoney + selectShoppingCard.UseMoney;
                }
            }
            return useMoney;
        }

        /**
         * 获取通票总使用次数
         * 
         * @return
         */

        public virtual int getTotalUseTimesInPassProduct()
        {
            int useTimes = 0;
            // Adds use times over all pass products, own rows first, then each direct sub-item's
            // rows.
            foreach (SelectPassProduct selectPassProduct in this.selectPassProducts.getDatas())
            {
                useTimes += selectPassProduct.UseTimes;
            }

            foreach (SelectPromotion subItem in subItems)
            {
                foreach (SelectPassProduct selectPassProduct in subItem.selectPassProducts.getDatas())
                {
                    useTimes += selectPassProduct.UseTimes;
                }
            }
            return useTimes;
        }

        /**
         * 获取总的原售金额
         * 
         * @return
         */

        public virtual Decimal? getTotalOriginalSellMoney()
        {
            // Each row rounds its own money in getOriginalSellMoney before it is added, so the
            // total is a sum of rounded parts, not a rounded sum.
            Decimal? originalSellMoney = Decimal.Zero;
            foreach (SelectBasketItem selectBasketItem in this.selectBasketItems.getDatas())
            {
                originalSellMoney = originalSellMoney + selectBasketItem.getOriginalSellMoney();
            }
            foreach (SelectPromotion subItem in subItems)
            {
                foreach (SelectBasketItem selectBasketItem in subItem.selectBasketItems.getDatas())
                {
                    originalSellMoney = originalSellMoney + selectBasketItem.getOriginalSellMoney();
                }
            }
            return originalSellMoney;
        }

        /**
         * 获取优惠后的金额
         * 
         * @return
         */

        public virtual Decimal? getTotalDiscountedSellMoney()
        {

            // Same per-row rounding as the original total, but with each item's after-discount
            // unit price.
            Decimal? discountedSellMoney = Decimal.Zero;
            foreach (SelectBasketItem selectBasketItem in this.selectBasketItems.getDatas())
            {
                discountedSellMoney = discountedSellMoney + selectBasketItem.getDiscountedSellMoney();
            }
            foreach (SelectPromotion subItem in subItems)
            {
                foreach (SelectBasketItem selectBasketItem in subItem.selectBasketItems.getDatas())
                {
                    discountedSellMoney = discountedSellMoney + selectBasketItem.getDiscountedSellMoney();
                }
            }
            return discountedSellMoney;
        }

        /**
         * 获取总优惠金额
         * 
         * @return
         */

        public virtual Decimal? getTotalDiscountMoney()
        {
            // DiscountMoney on a SelectBasketItem stays null until set, so a single unset row, own
            // or in a sub-item, makes the total null.
            Decimal? discountMoney = Decimal.Zero;
            foreach (SelectBasketItem selectBasketItem in this.selectBasketItems.getDatas())
            {
                discountMoney = discountMoney + selectBasketItem.DiscountMoney;
            }
            foreach (SelectPromotion subItem in subItems)
            {
                foreach (SelectBasketItem selectBasketItem in subItem.selectBasketItems.getDatas())
                {
                    discountMoney = discountMoney + selectBasketItem.DiscountMoney;
                }
            }
            return discountMoney;
        }

        public virtual Decimal? getTotalCredentialMoney()
        {
            // Same walk as getTotalDiscountMoney but over CredentialMoney, with the same null
            // rule.
            Decimal? totalCredentialMoney = Decimal.Zero;
            foreach (SelectBasketItem selectBasketItem in this.selectBasketItems.getDatas())
            {
                totalCredentialMoney = totalCredentialMoney + selectBasketItem.CredentialMoney;
            }
            foreach (SelectPromotion subItem in subItems)
            {
                foreach (SelectBasketItem selectBasketItem in subItem.selectBasketItems.getDatas())
                {
                    totalCredentialMoney = totalCredentialMoney + selectBasketItem.CredentialMoney;
                }
            }
            return totalCredentialMoney;
        }
    }
}
