/*
 * Stores a per-product discount within a promotion rule: a discount value, a discount price and a
 * discount type, all nullable and independent of one another. Nothing here decides which value
 * applies or checks that they agree.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionProductDiscount:Entity
    {
        private long? _uid;
		private int _userId;
		private long _productUid;
		private Decimal? _discount;
		private Decimal? _discountPrice;
		/// <summary>
		/// Nothing restricts discountType to particular values, and null can be stored too.
		/// </summary>
		private int? _discountType;
		private long _promotionRuleUid;
		/// <summary>
		/// Non-nullable long, unlike the nullable same-named property in SyncPromotionCashBack and
		/// SyncPromotionSecondProductHalfPriceGroup; an unset value reads 0.
		/// </summary>
		private long _promotionProductSelectionRuleUid;

        #region Property
        public virtual long? uid
        {
            set { _uid = value; }
            get { return _uid; }
        }
        public virtual int userId
        {
            set { _userId = value; }
            get { return _userId; }
        }
		public virtual long productUid
        {
            set { _productUid = value; }
            get { return _productUid; }
        }
		public virtual Decimal? discount
        {
            set { _discount = value; }
            get { return _discount; }
        }
		public virtual Decimal? discountPrice
        {
            set { _discountPrice = value; }
            get { return _discountPrice; }
        }
		public virtual int? discountType
        {
            set { _discountType = value; }
            get { return _discountType; }
        }
		public virtual long promotionRuleUid
        {
            set { _promotionRuleUid = value; }
            get { return _promotionRuleUid; }
        }
		public virtual long promotionProductSelectionRuleUid
        {
            set { _promotionProductSelectionRuleUid = value; }
            get { return _promotionProductSelectionRuleUid; }
        }
        #endregion
    }


}
