/*
 * Holds the inputs that scene marketing rules are matched against: basket items, coupon codes
 * already used, payment methods, an optional user id, the discount date, and the two optional shop
 * flags. The three lists start empty, but their setters accept any value, including null.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.vo;

namespace PosCheckout.cn.dalrerio.peltalin.checkout.domain
{
	public class SceneMarketingRuleContext
	{
		private IList<BasketItem> basketItems = new List<BasketItem>();
		
		private IList<String> usedCouponCodes = new List<String>();

		private IList<Paymethod> paymethods = new List<Paymethod>();

		private int? userId;

		/// <summary>
		/// Not nullable, so a context whose date was never set carries DateTime's default value.
		/// </summary>
		private DateTime discountDate;

		private bool? forRShop;

		private bool? forEShop;

		public virtual IList<Paymethod> Paymethods
		{
			get
			{
				return paymethods;
			}

			set
			{
				this.paymethods = value;
			}
		}

		public virtual bool? ForEShop
		{
			get
			{
				return forEShop;
			}

			set
			{
				this.forEShop = value;
			}
		}

		public virtual bool? ForRShop
		{
			get
			{
				return forRShop;
			}

			set
			{
				this.forRShop = value;
			}
		}

		public virtual IList<String> UsedCouponCodes
		{
			get
			{
				return usedCouponCodes;
			}

			set
			{
				this.usedCouponCodes = value;
			}
		}

		public virtual IList<BasketItem> BasketItems
		{
			get
			{
				return this.basketItems;
			}

			set
			{
				this.basketItems = value;
			}
		}

		public virtual DateTime DiscountDate
		{
			get
			{
				return discountDate;
			}

			set
			{
				this.discountDate = value;
			}
		}

		public virtual int? UserId
		{
			get
			{
				return this.userId;
			}

			set
			{
				this.userId = value;
			}
		}
	}
}
