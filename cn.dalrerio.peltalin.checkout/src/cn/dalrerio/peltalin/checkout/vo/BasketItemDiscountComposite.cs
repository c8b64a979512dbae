/*
 * Holds one basket item, a quantity, and the discount composites applied to it; getDiscountMoney
 * totals their DiscountMoney, starting from 0 so that an item with no composites yields zero.
 */
using System;
using System.Collections.Generic;

using cn.dalrerio.peltalin.checkout.discount;

namespace cn.dalrerio.peltalin.checkout.vo
{ 
	public class BasketItemDiscountComposite 
	{
		private Decimal? quantity;
		
		private BasketItem basketItem;
		
		/// <summary>
		/// Starts empty, so addDiscountComposite can be called without setup; a null passed to the
		/// setter would make both addDiscountComposite and getDiscountMoney throw.
		/// </summary>
		private IList<DiscountComposite> discountComposites = new List<DiscountComposite>();

		public virtual Decimal? Quantity
		{
			get
			{
				return quantity;
			}

			set 
			{
				quantity = value; 
			}
		}

		public virtual BasketItem BasketItem
		{
			get
			{
				return basketItem;
			}

			set 
			{
				basketItem = value; 
			}
		}

		public virtual IList<DiscountComposite> DiscountComposites
		{
			get
			{
				return discountComposites;
			}

			set 
			{
				discountComposites = value; 
			}
		}

		public virtual void addDiscountComposite(DiscountComposite discountComposite)
		{
			discountComposites.Add(discountComposite);
		}

		public virtual Decimal? getDiscountMoney()
		{
			Decimal? ret = new Decimal(0.00);
			foreach (DiscountComposite discountComposite in discountComposites)
			{
				ret = ret + discountComposite.DiscountMoney;
			}
			return ret;
		}
	} 
}
