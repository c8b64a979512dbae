/*
 * Describes one product line within a combo. It records which product and how many, the combo
 * group and optional option package it belongs to, an extra charge and a sort position. Values are
 * stored without checks.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionCombo:Entity
    {
        /// <summary>
        /// Nullable key, so a combo line not yet given a uid reads null. SyncPromotionComboGroup
        /// and SyncPromotionOptionPackage use a non-nullable long uid instead.
        /// </summary>
        private long? _uid;
		private int _userId;
		private long _promotionRuleUid;
		private long _productUid;
		private int _productQuantity;
		private long _promotionComboGroupUid;
		/// <summary>
		/// The only link here that may be null, which allows a line with no option package.
		/// </summary>
		private long? _promotionOptionPackageUid;
		private Decimal _additionMoney;
		private int _sortValue;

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
		public virtual long promotionRuleUid
        {
            set { _promotionRuleUid = value; }
            get { return _promotionRuleUid; }
        }
		public virtual long productUid
        {
            set { _productUid = value; }
            get { return _productUid; }
        }
		public virtual int productQuantity
        {
            set { _productQuantity = value; }
            get { return _productQuantity; }
        }
		public virtual long promotionComboGroupUid
        {
            set { _promotionComboGroupUid = value; }
            get { return _promotionComboGroupUid; }
        }
		public virtual long? promotionOptionPackageUid
        {
            set { _promotionOptionPackageUid = value; }
            get { return _promotionOptionPackageUid; }
        }
		public virtual Decimal additionMoney
        {
            set { _additionMoney = value; }
            get { return _additionMoney; }
        }
		/// <summary>
		/// Not virtual, unlike the other properties in this class.
		/// </summary>
		public int sortValue
        {
            get { return _sortValue; }
            set { _sortValue = value; }
        }
        #endregion
    }


}
