/*
 * Stores one gift rule under a promotion. The basket side and the gift side each have a
 * products-and-count string, an optional option quantity and a selection string, plus an optional
 * limit on repeats. The strings are kept as given; nothing here parses them.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionGift:Entity
    {
        /// <summary>
        /// Auto-property declared apart from the field-backed ones and not virtual; by name it
        /// pairs with basketSelectionAndCount below.
        /// </summary>
        public string giftSelectionAndCount { get; set; }//赠品商品选择

        private long? _uid;
		private int _userId;
		private long _promotionRuleUid;
		private string _basketProductsAndCount;
		private string _giftProductsAndCount;
		/// <summary>
		/// Decimal? rather than int, so fractional quantities can be stored, and null is distinct
		/// from 0.
		/// </summary>
		private Decimal? _basketProductOptionQuantity;
		private Decimal? _giftProductOptionQuantity;
		private int? _limitTimes;
		private string _basketSelectionAndCount;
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
		public virtual string basketProductsAndCount
        {
            set { _basketProductsAndCount = value; }
            get { return _basketProductsAndCount; }
        }
		public virtual string giftProductsAndCount
        {
            set { _giftProductsAndCount = value; }
            get { return _giftProductsAndCount; }
        }
		public virtual Decimal? basketProductOptionQuantity
        {
            set { _basketProductOptionQuantity = value; }
            get { return _basketProductOptionQuantity; }
        }
		public virtual Decimal? giftProductOptionQuantity
        {
            set { _giftProductOptionQuantity = value; }
            get { return _giftProductOptionQuantity; }
        }
		/// <summary>
		/// limitTimes and basketSelectionAndCount are not virtual, unlike the properties above
		/// them.
		/// </summary>
		public int? limitTimes
        {
            get { return _limitTimes; }
            set { _limitTimes = value; }
        }
		public string basketSelectionAndCount
        {
            get { return _basketSelectionAndCount; }
            set { _basketSelectionAndCount = value; }
        }
    }


}
