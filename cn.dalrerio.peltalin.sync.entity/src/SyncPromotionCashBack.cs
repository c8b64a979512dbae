/*
 * Stores the figures of one cash-back entry tied to a promotion rule: a required amount, an amount
 * given back and an optional stacking count. It computes nothing, so whatever applies the
 * promotion reads these values exactly as they were stored.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionCashBack:Entity
    {
        private long _uid;
		private int _userId;
		private long _promotionRuleUid;
		private Decimal? _requireAmount;
		/// <summary>
		/// Nullable like requireAmount and backAmount, so readers must handle a missing value
		/// separately from 0.
		/// </summary>
		private int? _stackableQuantity;
		private Decimal? _backAmount;
		/// <summary>
		/// long? here, while SyncPromotionProductDiscount keeps the same-named value as a
		/// non-nullable long that reads 0 when unset.
		/// </summary>
		private long? _promotionProductSelectionRuleUid;

        #region Property
        public virtual long uid
        {
            set { _uid = value; }
            get { return _uid; }
        }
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
		public virtual Decimal? requireAmount
        {
            set { _requireAmount = value; }
            get { return _requireAmount; }
        }
		public virtual int? stackableQuantity
        {
            set { _stackableQuantity = value; }
            get { return _stackableQuantity; }
        }
		public virtual Decimal? backAmount
        {
            set { _backAmount = value; }
            get { return _backAmount; }
        }
		public virtual long? promotionProductSelectionRuleUid
        {
            set { _promotionProductSelectionRuleUid = value; }
            get { return _promotionProductSelectionRuleUid; }
        }
        #endregion
    }


}
