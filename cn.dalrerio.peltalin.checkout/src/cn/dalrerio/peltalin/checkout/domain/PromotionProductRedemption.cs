/*
 * Describes a redemption rule configuration: a required total amount, a redemption price, and a
 * text field listing products and counts. RedemptionItems builds its list lazily. It parses that
 * text through BasketItemUtil.parseBasketItems and turns each parsed item into a
 * RedemptionBasketItem carrying the product, the quantity and the uid of the inherited
 * PromotionRule. couponToTimes always reports int.MaxValue.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.util;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class PromotionProductRedemption : PromotionRuleConfiguration
    {
        private decimal requireTotalAmount;

        private decimal redemptionPrice;

        private string redemptionProductsAndCount;

        /// <summary>
        /// Stays null until RedemptionItems is first read, and then caches the parsed list.
        /// </summary>
        private IList<RedemptionBasketItem> redemptionItems;

        public virtual decimal RequireTotalAmount
        {
            get
            {
                return requireTotalAmount;
            }
            set { requireTotalAmount = value; }
        }

        public virtual decimal RedemptionPrice
        {
            get
            {
                return redemptionPrice;
            }
            set { redemptionPrice = value; }
        }

        public virtual string RedemptionProductsAndCount
        {
            get
            {
                return redemptionProductsAndCount;
            }
            set { redemptionProductsAndCount = value; }
        }

        public virtual IList<RedemptionBasketItem> RedemptionItems
        {
            get
            {
                // The list is built only once. Later changes to RedemptionProductsAndCount, or to
                // the PromotionRule's uid, do not show up in it.
                if (redemptionItems == null)
                {
                    redemptionItems = new List<RedemptionBasketItem>();
                    foreach (BasketItem basketItem in BasketItemUtil.parseBasketItems(redemptionProductsAndCount))
                    {
                        RedemptionBasketItem itemNew = new RedemptionBasketItem();
                        itemNew.Quantity = basketItem.Quantity;
                        itemNew.ProductUid = basketItem.ProductUid;
                        // The rule's uid is read when the list is built, so PromotionRule must be
                        // set before the first read.
                        itemNew.PromotionRuleUid = PromotionRule.Uid;

                        redemptionItems.Add(itemNew);
                    }
                }
                return redemptionItems;
            }
        }

        /// <summary>
        /// Every redemption rule reports int.MaxValue, whatever its fields hold.
        /// </summary>
        public override int couponToTimes()
        {
            return int.MaxValue;
        }
    }
}
