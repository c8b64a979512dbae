/*
 * Describes an extra priced item, with a key, a unit price, whether discounts apply to it, and its
 * discounted price and money once initDiscounted has set a quantity. getMatchKey builds its key
 * from key, price and EnjoyDiscount on the first call and caches it, so those three should be set
 * before the key is first read. Clone copies the cached key as well.
 */
using System;
using System.Linq;
using System.Text;

using cn.dalrerio.peltalin.checkout.util;

namespace PosCheckout.cn.dalrerio.peltalin.checkout.vo
{
	[Serializable()]
	public class AdditionalPriceItem : ICloneable
	{
		private String matchKey;

		private Decimal? price;

		private bool enjoyDiscount;

		private String key;

		private Decimal? quantity;

		private Decimal? discountedPrice;

		private Decimal? discountedMoney;

		public virtual Decimal? Quantity
		{
			get
			{
				return quantity;
			}

			set
			{
				this.quantity = value;
			}
		}

		public virtual Decimal? DiscountedMoney
		{
			get
			{
				return discountedMoney;
			}

			set
			{
				this.discountedMoney = value;
			}
		}

		public virtual Decimal? DiscountedPrice
		{
			get
			{
				return discountedPrice;
			}
			set
			{
				this.discountedPrice = value;
			}
		}

		public virtual Decimal? Price
		{
			get
			{
				return this.price;
			}

			set
			{
				this.price = value;
			}
		}


		public virtual bool EnjoyDiscount
		{
			get
			{
				return enjoyDiscount;
			}

			set
			{
				this.enjoyDiscount = value;
			}
		}

		public virtual String Key
		{
			get
			{
				return this.key;
			}

			set
			{
				this.key = value;
			}
		}

		/// <summary>
		/// A shallow copy, so the clone starts with the same cached match key and the same values
		/// as the source.
		/// </summary>
		public Object Clone()
		{
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Resets the discount state to undiscounted: the discounted price becomes the list price
		/// and the money is price × quantity passed through NumberUtil.getMoneyAfterRound, so price
		/// 2.5 and quantity 3 give it 7.5. A null price or quantity makes the product null.
		/// </summary>
		public virtual void initDiscounted(Decimal? quantity)
		{
			this.quantity = quantity;
			this.discountedPrice = this.price;
			this.discountedMoney = NumberUtil.getMoneyAfterRound(this.price * quantity);
		}


		public String getMatchKey()
		{
			if (matchKey == null)
			{
				StringBuilder sBuilder = new StringBuilder();
				// Key, price and discount flag together decide which items count as alike, for
				// example "Key=A;Price=2.5;EnjoyDiscount=True;".
				sBuilder.Append("Key=").Append(key).Append( ";" );
				sBuilder.Append("Price=").Append(this.price).Append(";");
				sBuilder.Append("EnjoyDiscount=").Append(enjoyDiscount).Append( ";" );

				matchKey = sBuilder.ToString();
			}

			return matchKey;
		}
	}
}
