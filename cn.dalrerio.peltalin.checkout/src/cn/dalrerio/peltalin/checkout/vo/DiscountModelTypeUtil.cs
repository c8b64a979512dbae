/*
 * Decides whether a basket item may take a given kind of discount, and turns promotion type names
 * into DiscountModelType values. enjoyDiscount requires three item-flag checks to pass: fixed
 * price, manual recovery of the original price, and virtual fixed price. Each check passes
 * outright when its flag is off. getDiscountModelType maps a fixed set of names, several onto the
 * same value, and match compares that result with a given type.
 */
using System;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class DiscountModelTypeUtil
    {

        /**
         * 对商品是否，是否享受相应的优惠类型
         * @param basketItem
         * @param discountModelType
         * @return
         */

        public static bool enjoyDiscount(BasketItem basketItem, DiscountModelType discountModelType)
        {
            //判断时候是否享受一口价
            if (!enjoyFixPriceDiscount(basketItem, discountModelType))
            {
                // Checks stop at the first refusal. Example: an item with both FixPrice and
                // VirtualFixPrice under ENTIRE_DISCOUNT fails here on the fixed-price check,
                // although the virtual check alone would allow it.
                return false;
            }
            //判断时候是否享受手工恢复原价享受优惠
            if (!enjoyManualRecoveryPriceDiscount(basketItem, discountModelType))
            {
                return false;
            }
            //判断时候是否享受虚拟一口价享受优惠
            if (!enjoyVirtualFixPriceDiscount(basketItem, discountModelType))
            {
                return false;
            }
            // An item with none of the three flags set reaches this line for every discount type.
            return true;
        }

        /**
         * 是否能享受一口价
         * @param basketItem
         * @param discountModelType
         * @return
         */
        public static bool enjoyFixPriceDiscount(BasketItem basketItem, DiscountModelType discountModelType)
        {

            //判断是否一口价
            if (!basketItem.FixPrice)
            {
                return true;
            }

            // A fixed-price item refuses only customer and entire-order discounts; every other
            // type, PAYMENT_DISCOUNT included, still passes this check.
            if (DiscountModelType.CUSTOMER_DISCOUNT == discountModelType)
            {
                return false;
            }

            if (DiscountModelType.ENTIRE_DISCOUNT == discountModelType)
            {
                return false;
            }
            return true;
        }

        /**
         * 是否能享受虚拟一口价
         * @param basketItem
         * @param discountModelType
         * @return
         */
        public static bool enjoyVirtualFixPriceDiscount(BasketItem basketItem, DiscountModelType discountModelType)
        {
            if (!basketItem.VirtualFixPrice)
            {
                return true;
            }
            //整单优惠可以
            if (DiscountModelType.ENTIRE_DISCOUNT == discountModelType)
            {
                // Entire-order discount is the one type a virtual fixed-price item accepts;
                // PAYMENT_DISCOUNT is refused here, unlike in the manual recovery check.
                return true;
            }
            //其他规则都不行
            return false;
        }

        /**
         * 是否能享受手工恢复原价享受优惠
         * @param basketItem
         * @param discountModelType
         * @return
         */
        public static bool enjoyManualRecoveryPriceDiscount(BasketItem basketItem, DiscountModelType discountModelType)
        {
            //判断时候手工恢复原价
            if (!basketItem.ManualRecoveryPrice)
            {
                return true;
            }
            //整单优惠、支付方式优惠可以
            switch (discountModelType)
            {
                case DiscountModelType.ENTIRE_DISCOUNT:
                case DiscountModelType.PAYMENT_DISCOUNT:
                    {
                        return true;
                    }
                default:
                    {
                        //其他规则都没享受折扣
                        return false;
                    }
            }
        }

        /**
         * 营销活动类型与枚举类型是否一致
         * 
         * @param discountModelType
         * @param type
         * @return
         */

        public static bool match(DiscountModelType discountModelType, String type)
        {
            // A null or unlisted name gives NONE, so match(NONE, null) and match(NONE, any unknown
            // name) both return true.
            DiscountModelType discountType = getDiscountModelType(type);
            return discountType == discountModelType;
        }

        /**
         * 获取営销活动对应的枚举类型
         * 
         * @param type
         * @return
         */

        public static DiscountModelType getDiscountModelType(String type)
        {
            if (type == null)
            {
                return DiscountModelType.NONE;
            }
            // The switch compares exact, case-sensitive strings; a name that differs only in case
            // falls to default and gives NONE.
            switch (type)
            {

                case "PromotionGift": //赠品
                    return DiscountModelType.PROMOTION_GIFT;
                case "PromotionCombo": //组合
                    return DiscountModelType.PROMOTION_COMBO;
                case "PromotionSecondProductHalfPrice": //第二件半价
                    return DiscountModelType.PROMOTION_PRODUCT_HALF_PRICE;
                case "PromotionProductDiscount": //商品折扣
                    return DiscountModelType.PROMOTION_PRODUCT_DISCOUNT;
                case "PromotionGradientDiscount": //阶梯折扣
                    return DiscountModelType.PROMOTION_GRADIENT_DISCOUNT;
                case "PromotionProductRedemption": //优惠券兑换
                    return DiscountModelType.PROMOTION_PRODUCT_REDEMPTION;
                case "PromotionCashBack": //优惠券返现
                    return DiscountModelType.PROMOTION_CASH_BACK;
                // Member card discount and shopping card discount share
                // PROMOTION_PRODUCT_DISCOUNT, and member card cash back shares
                // PROMOTION_CASH_BACK, so a type cannot be mapped back to a single name.
                case "PrivilegeCardDiscount": //会员折扣
                    return DiscountModelType.PROMOTION_PRODUCT_DISCOUNT;
                case "PrivilegeCardCashBack": //会员返现
                    return DiscountModelType.PROMOTION_CASH_BACK;
                case "ShoppingCardProductDiscount":
                    return DiscountModelType.PROMOTION_PRODUCT_DISCOUNT;
                default:
                    {
                        return DiscountModelType.NONE;
                    }
            }
        }
    }

}
