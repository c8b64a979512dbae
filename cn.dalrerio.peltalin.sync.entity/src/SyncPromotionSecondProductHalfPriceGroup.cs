/*
 * Keeps the settings of a second-product-half-price group under a promotion rule: an optional
 * discount for the second product, an optional same-product limit and an optional product
 * selection rule uid.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionSecondProductHalfPriceGroup:Entity
    {
        public long? promotionProductSelectionRuleUid { get; set; }
		private int _userId;
		private long _promotionRuleUid;
		private long _uid;
		/// <summary>
		/// Decimal? kept as assigned; the class never applies it to a price or bounds its range.
		/// </summary>
		private Decimal? _secondProductDiscount;
		private int? _limitSameProduct;

        #region Property
        public virtual int userId
        {
            set { _userId = value; }
            get { return _userId; }
        }
		public virtual long promotionRuleUid
        {
            set { _promotionRuleUid = value; }
            get { return _promotionRuleUid; }
        }
		/// <summary>
        /// 主键
        /// </summary>
        public virtual long uid
        {
            set { _uid = value; }
            get { return _uid; }
        }
		public virtual Decimal? secondProductDiscount
        {
            set { _secondProductDiscount = value; }
            get { return _secondProductDiscount; }
        }
		public virtual int? limitSameProduct
        {
            set { _limitSameProduct = value; }
            get { return _limitSameProduct; }
        }
        #endregion
    }


}
