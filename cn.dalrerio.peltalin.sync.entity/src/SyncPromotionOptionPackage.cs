/*
 * Carries an option package's uid, optional quantity, name and order with plain accessors; unlike
 * most classes here it has no userId.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionOptionPackage:Entity
    {
        private long _uid;
		/// <summary>
		/// Decimal?, so a quantity such as 1.5 can be stored, and null differs from 0.
		/// </summary>
		private Decimal? _optionQuantity;
		private string _packageName;
		private int? _packageOrder;

        #region Property
        public virtual long uid
        {
            set { _uid = value; }
            get { return _uid; }
        }
		public virtual Decimal? optionQuantity
        {
            set { _optionQuantity = value; }
            get { return _optionQuantity; }
        }
		public virtual string packageName
        {
            set { _packageName = value; }
            get { return _packageName; }
        }
		public virtual int? packageOrder
        {
            set { _packageOrder = value; }
            get { return _packageOrder; }
        }
        #endregion
    }


}
