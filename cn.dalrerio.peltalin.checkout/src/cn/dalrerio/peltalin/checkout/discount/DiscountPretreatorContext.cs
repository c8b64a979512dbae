/*
 * Carries the state of one pass through the pretreator chain for a single promotion rule. It holds
 * the discount context and result, the composite group, the rule configuration, the candidate
 * basket items, the expected rule item and a stackable count. Pretreators can move items between
 * the original list and a target list. The nextPretreator cursor decides which pretreator runs
 * next. doPromotion starts as true.
 */
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.vo;

namespace cn.dalrerio.peltalin.checkout.discount
{

	using DiscountContext = cn.dalrerio.peltalin.checkout.vo.DiscountContext;
	using DiscountCompositeGroup = cn.dalrerio.peltalin.checkout.vo.DiscountCompositeGroup;
	using PromotionRuleConfiguration = cn.dalrerio.peltalin.checkout.domain.PromotionRuleConfiguration;

	public class DiscountPretreatorContext
	{
		private DiscountContext discountContext;
		private DiscountResult discountResult;
		private DiscountCompositeGroup discountCompositeGroup;
		private PromotionRuleConfiguration promotionRule;
		private IList<BasketItem> basketItems;
		private ExpectedMatchingRuleItem expectedRuleItem;
		/// <summary>
		/// 
		/// 商品是否进行优惠活动
		/// 
		/// </summary>
		private bool doPromotion = true;
		/// <summary>
		/// 
		/// 商品转移到可能性优惠
		/// 
		/// </summary>
		private List<BasketItem> trgBasketItems = new List<BasketItem>();
		/// <summary>
		/// 
		/// 梯级优惠次数
		/// 
		/// </summary>
		private int stackableTimes;
		/// <summary>
		/// 
		/// 优惠前置器下标指示
		/// 
		/// </summary>
		private int pretreatorIdx = -1;

		/// <summary>
		/// The basket item list is kept by reference, so moveToTrg and moveToOrg change the
		/// caller's list object as well.
		/// </summary>
		public DiscountPretreatorContext(DiscountContext discountContext, DiscountResult discountResult, DiscountCompositeGroup discountCompositeGroup, PromotionRuleConfiguration promotionRule, IList<BasketItem> basketItems, ExpectedMatchingRuleItem expectedRuleItem, int stackableTimes)
		{
			this.discountContext = discountContext;
			this.discountResult = discountResult;
			this.discountCompositeGroup = discountCompositeGroup;
			this.promotionRule = promotionRule;
			this.basketItems = basketItems;
			this.expectedRuleItem = expectedRuleItem;
			this.stackableTimes = stackableTimes;
		}

		public virtual bool DoPromotion
		{
			get
			{
				return doPromotion;
			}
			set
			{
				this.doPromotion = value;
			}
		}

		public virtual List<BasketItem> TrgBasketItems
		{
			get
			{
				return trgBasketItems;
			}
			set
			{
				this.trgBasketItems = value;
			}
		}


		public virtual int StackableTimes
		{
			get
			{
				return stackableTimes;
			}
			set
			{
				this.stackableTimes = value;
			}
		}


		public virtual ExpectedMatchingRuleItem ExpectedRuleItem
		{
			get
			{
				return expectedRuleItem;
			}
			set
			{
				this.expectedRuleItem = value;
			}
		}


		public virtual IList<BasketItem> BasketItems
		{
			get
			{
				return basketItems;
			}
			set
			{
				this.basketItems = value;
			}
		}


		public virtual PromotionRuleConfiguration PromotionRule
		{
			get
			{
				return promotionRule;
			}
			set
			{
				this.promotionRule = value;
			}
		}


		public virtual DiscountCompositeGroup DiscountCompositeGroup
		{
			get
			{
				return discountCompositeGroup;
			}
			set
			{
				this.discountCompositeGroup = value;
			}
		}


		public virtual DiscountResult DiscountResult
		{
			get
			{
				return discountResult;
			}
			set
			{
				this.discountResult = value;
			}
		}


		public virtual DiscountContext DiscountContext
		{
			get
			{
				return discountContext;
			}
			set
			{
				this.discountContext = value;
			}
		}


		/// <summary>
		/// Remove returns false if the item is absent, yet the item is still appended to the target
		/// list, so a repeated call can add it there twice.
		/// </summary>
		public virtual void moveToTrg(BasketItem basketItem)
		{
			basketItems.Remove(basketItem);
			trgBasketItems.Add(basketItem);
		}

		/// <summary>
		/// The reverse of moveToTrg; the item is appended at the end, so its original position in
		/// basketItems is not restored.
		/// </summary>
		public virtual void moveToOrg(BasketItem basketItem)
		{
			trgBasketItems.Remove(basketItem);
			basketItems.Add(basketItem);
		}

		/// <summary>
		/// Pre-increment, so successive calls return 0, 1, 2 and so on. Nothing resets the cursor,
		/// so a context can walk the chain only once.
		/// </summary>
		public int nextPretreator()
		{
			return ++pretreatorIdx;
		}
	}

}
