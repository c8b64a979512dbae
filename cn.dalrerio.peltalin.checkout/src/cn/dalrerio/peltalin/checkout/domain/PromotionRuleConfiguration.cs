/*
 * Groups the seven rule parts a promotion can carry (promotion rule, coupon, cash coupon, shopping
 * card, point exchange, pass product and privilege card item) and answers which of them are
 * switched on. Each isOpen check needs the part's key above zero, and the coupon check also needs
 * an Enable value other than 0. Clone<T> replaces each part with that part's own Clone, and
 * isMatch compares two configurations part by part on keys only.
 */
using cn.dalrerio.peltalin.checkout.vo;
using System;

namespace cn.dalrerio.peltalin.checkout.domain
{
    /**
     * 根对象：起起乱七八糟的优惠券规则
     * 不是映射的单张表。
     * 由多张小表构成，关系是 A has a B。
     * 不算继承。
     * 这个类型的对象虽然不存数据库，但是提供了消费后返回给的客户一个优惠券所需要的所有信息。由多张小表的 hibernate 对象构成。
     * 
     */
    [Serializable]
    public class PromotionRuleConfiguration
    {
        /// <summary>
        /// Every part starts as a fresh instance, so the isOpen checks and isMatch can read keys
        /// without null checks; assigning null through a setter makes them throw.
        /// </summary>
        private PromotionRule promotionRule = new PromotionRule();

        private PromotionCoupon promotionCoupon = new PromotionCoupon();


        private CashCouponRule cashCouponRule = new CashCouponRule();

        private ShoppingCardRule shoppingCardRule = new ShoppingCardRule();


        private CustomerPointExchangeRule customerPointExchangeRule = new CustomerPointExchangeRule();

        private CustomerPassProduct customerPassProduct = new CustomerPassProduct();

        private CustomerPrivilegeCardItem customerPrivilegeCardItem = new CustomerPrivilegeCardItem();

        public virtual CustomerPrivilegeCardItem CustomerPrivilegeCardItem
        {
            get { return customerPrivilegeCardItem; }
            set { customerPrivilegeCardItem = value; }
        }

        public virtual PromotionRule PromotionRule
        {
            get { return promotionRule; }
            set { promotionRule = value; }
        }

        public virtual PromotionCoupon PromotionCoupon
        {
            get { return promotionCoupon; }
            set { promotionCoupon = value; }
        }

        public virtual CashCouponRule CashCouponRule
        {
            get { return cashCouponRule; }
            set { cashCouponRule = value; }
        }

        public virtual ShoppingCardRule ShoppingCardRule
        {
            get { return shoppingCardRule; }
            set { shoppingCardRule = value; }
        }

        public virtual CustomerPointExchangeRule CustomerPointExchangeRule
        {
            get { return customerPointExchangeRule; }
            set { customerPointExchangeRule = value; }
        }

        public virtual CustomerPassProduct CustomerPassProduct
        {
            get { return customerPassProduct; }
            set { customerPassProduct = value; }
        }

        /**
        * 该接口判断该活动广告组是否提供优惠券活动，优先级：促销优惠券>代金券>储值卡.
        * 
        * @return bool
        */
        public virtual bool isOpenCouponCard()
        {
            // Stops at the first open part; because the result is only a bool, the check order
            // affects speed, not the answer. PromotionRule and CustomerPointExchangeRule are not
            // consulted.
            if (isOpenPromotionCoupon())
            {
                return true;
            }
            else if (isOpenCashCoupon())
            {
                return true;
            }
            else if (isOpenShoppingCard())
            {
                return true;
            }
            else if (isOpenCustomerPassProduct())
            {
                return true;
            }
            else if (isOpenCustomerPrivilegeCard())
            {
                return true;
            }
            return false;
        }

        /**
         * 是否开启了促销优惠券
         */
        public virtual bool isOpenPromotionCoupon()
        {
            if (promotionCoupon.Uid <= 0)
            {
                return false;
            }
            // A coupon with a positive key but Enable equal to 0 still counts as closed.
            if (promotionCoupon.Enable == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Not called by isOpenCouponCard, so an active promotion rule on its own does not make
        /// that method return true.
        /// </summary>
        public virtual bool isOpenPromotionRule()
        {
            if (promotionRule.Uid <= 0)
            {
                return false;
            }
            return true;
        }

        /**
         * 是否开启了代金券
         */
        public virtual bool isOpenCashCoupon()
        {
            if (cashCouponRule.Uid <= 0)
            {
                return false;
            }
            return true;
        }

        /**
         * 是否开启了储值卡
         */
        public virtual bool isOpenShoppingCard()
        {
            if (shoppingCardRule.Uid <= 0)
            {
                return false;
            }
            return true;
        }

        /**
         * 是否开启了产品套餐
         */
        public virtual bool isOpenCustomerPassProduct()
        {
            if (customerPassProduct.Uid <= 0)
            {
                return false;
            }
            return true;
        }

        /**
         * 是否开启了权益卡
         */
        public virtual bool isOpenCustomerPrivilegeCard()
        {
            // The privilege card item is keyed by its id member rather than by Uid.
            if (customerPrivilegeCardItem.id <= 0)
            {
                return false;
            }
            return true;
        }

        /**
		 * 使用一个优惠券的时候扣掉多少次数。<br>
		 * 一般硬删除：1次。<br>
		 * 假如是计次消费优惠券，则从优惠券活动中读取扣除的次数。
		 * @return
		 */
        public virtual int couponToTimes()
        {
            // Returns a constant 1 here; because the method is virtual, a subclass can override it
            // to deduct a different count.
            return 1;
        }

        /// <summary>
        /// MemberwiseClone keeps the runtime type, and the cast to T throws InvalidCastException
        /// when that type is neither T nor derived from it. Afterwards each part is swapped for its
        /// own copy so the clone's parts do not alias the source's. Fields added by subclasses
        /// still share references, and parts whose Clone is shallow, such as ShoppingCardRule with
        /// its PromotionRule, still share their inner objects.
        /// </summary>
        public T Clone<T>() where T : PromotionRuleConfiguration
        {
            T item = (T)MemberwiseClone();
            item.PromotionRule = promotionRule.Clone();
            item.PromotionCoupon = promotionCoupon.Clone();
            item.CashCouponRule = cashCouponRule.Clone();
            item.ShoppingCardRule = shoppingCardRule.Clone();
            item.CustomerPointExchangeRule = customerPointExchangeRule.Clone();
            item.CustomerPassProduct = customerPassProduct.Clone();
            item.CustomerPrivilegeCardItem = customerPrivilegeCardItem.Clone();
            return item;
        }

		/**
		 * 判断两个对象属性是否相同
		 * 
		 * @param credential
		 * @return
		 */
		 public virtual bool isMatch(PromotionRuleConfiguration credential) 
		 {
			// A null credential counts as a mismatch; a credential whose parts were set to null
			// throws instead.
			if (credential == null)
			{
				return false;
			}
			
			// Only keys are compared, never names or other settings, so two configurations whose
			// parts differ only in non-key fields still match.
			if (credential.PromotionRule.Uid != PromotionRule.Uid)
			{
				return false;
			}
			
			if (credential.PromotionCoupon.Uid != PromotionCoupon.Uid)
			{
				return false;
			}
			
			if (credential.CashCouponRule.Uid != CashCouponRule.Uid)
			{
				return false;
			}
			
			if (credential.ShoppingCardRule.Uid != ShoppingCardRule.Uid)
			{
				return false;
			}
			
			if (credential.CustomerPointExchangeRule.Uid != CustomerPointExchangeRule.Uid)
			{
				return false;
			}
			
			if (credential.CustomerPassProduct.Uid != CustomerPassProduct.Uid)
			{
				return false;
			}

            if (credential.CustomerPrivilegeCardItem.id != CustomerPrivilegeCardItem.id)
            {
                return false;
            }

			return true;
        }
    }
}
