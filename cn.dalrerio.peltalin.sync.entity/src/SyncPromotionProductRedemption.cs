/*
 * Keeps one redemption offer for a promotion rule: a required total, a redemption price and a
 * products-and-count string kept as text. The properties only store and return their fields.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionProductRedemption:Entity
    {
        private long? _uid;
		private long _promotionRuleUid;
		/// <summary>
		/// Decimal? threshold; nothing here compares it with any order total.
		/// </summary>
		private Decimal? _requireTotalAmount;
		private Decimal? _redemptionPrice;
		private string _redemptionProductsAndCount;
		private int _userId;
        /// <summary>
        /// Nullable key, so a new instance reads null here until assigned, while the non-nullable
        /// userId reads 0.
        /// </summary>
        public virtual long? uid
        {
            set { _uid = value; }
            get { return _uid; }
        }
		public virtual long promotionRuleUid
        {
            set { _promotionRuleUid = value; }
            get { return _promotionRuleUid; }
        }
		public virtual Decimal? requireTotalAmount
        {
            set { _requireTotalAmount = value; }
            get { return _requireTotalAmount; }
        }
		public virtual Decimal? redemptionPrice
        {
            set { _redemptionPrice = value; }
            get { return _redemptionPrice; }
        }
		public virtual string redemptionProductsAndCount
        {
            set { _redemptionProductsAndCount = value; }
            get { return _redemptionProductsAndCount; }
        }
		public virtual int userId
        {
            set { _userId = value; }
            get { return _userId; }
        }
    }


}
