/*
 * Holds one coupon entered at checkout: its code, the promotion coupon uid it belongs to, an
 * optional expiry date and a PromotionCoupon object, each behind a property that stores and
 * returns its field with no checks.
 */
using System;
using cn.dalrerio.peltalin.checkout.domain;

namespace cn.dalrerio.peltalin.checkout.vo
{
	public class Coupon
	{
		private long promotionCouponUid = 0; 
		private String code = null;
	    private DateTime? expiredDate = null;

		/// <summary>
		/// Starts as a new PromotionCoupon, so the getter returns an object rather than null until
		/// a caller sets null.
		/// </summary>
		private PromotionCoupon promotionCoupon = new PromotionCoupon();

		public virtual string Code
		{
		     set
		    {
		    	code = value;
		    }
            get
		    {
		        return code;
		    }
		}

		public virtual PromotionCoupon PromotionCoupon
		{
		    set
		    {
		        promotionCoupon = value;
		    }
		    get
		    {
		        return promotionCoupon;
		    }
		}

		public virtual long PromotionCouponUid
		{
		    set
		    {
		    	promotionCouponUid = value;
		    }
		    get
		    {
                return promotionCouponUid;
		    }
		}

        public virtual DateTime? ExpiredDate
		{
		    set
		    {
		    	expiredDate = value;
		    }
		    get
		    {
		        return expiredDate;
		    }
		}
	}

}
