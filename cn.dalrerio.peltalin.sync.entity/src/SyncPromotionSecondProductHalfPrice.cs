/*
 * Stores a product uid, a group uid and a promotion rule uid for one half-price entry; the
 * accessors only store and return their fields.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionSecondProductHalfPrice:Entity
    {
        /// <summary>
        /// Nullable key, whereas the group class's uid is a non-nullable long. An unset link field
        /// here reads 0.
        /// </summary>
        private long? _uid;
		private int _userId;
		private long _promotionRuleUid;
		private long _productUid;
		private long _promotionSecondProductHalfPriceGroupUid;

        #region Property
        /// <summary>
        /// 主键
        /// </summary>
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
		public virtual long promotionSecondProductHalfPriceGroupUid
        {
            set { _promotionSecondProductHalfPriceGroupUid = value; }
            get { return _promotionSecondProductHalfPriceGroupUid; }
        }
        #endregion
    }


}
