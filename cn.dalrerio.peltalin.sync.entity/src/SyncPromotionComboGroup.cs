/*
 * Keeps the header data of a combo group under a promotion rule: name, optional price, image,
 * description and category links. The two auto-properties after the field-backed ones, like
 * couponUsageNum, are not virtual.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionComboGroup:Entity
    {
		public int? couponUsageNum { get; set; }        
		private int _userId;
		private long _promotionRuleUid;
		private long _uid;
		private string _comboName;
		/// <summary>
		/// Nullable, so a group can exist without a set price; null is not the same as 0.
		/// </summary>
		private Decimal? _comboPrice;
		/// <summary>
		/// Plain int rather than bool, so values other than 0 and 1 can be stored; an unset
		/// instance reads 0.
		/// </summary>
		private int _showInCategory;
		private string _defaultImagePath;
		private string _description;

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
		public virtual string comboName
        {
            set { _comboName = value; }
            get { return _comboName; }
        }
		public virtual Decimal? comboPrice
        {
            set { _comboPrice = value; }
            get { return _comboPrice; }
        }
		public virtual int showInCategory
        {
            set { _showInCategory = value; }
            get { return _showInCategory; }
        }
		public virtual string defaultImagePath
        {
            set { _defaultImagePath = value; }
            get { return _defaultImagePath; }
        }
		public virtual string description
        {
            set { _description = value; }
            get { return _description; }
        }
        public string thirdPartySkuCode { get; set; }
        public long? comboCategoryUid { get; set; }
        #endregion
    }


}
