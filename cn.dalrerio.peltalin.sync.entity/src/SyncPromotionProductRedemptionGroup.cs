/*
 * Holds one redemption group of a promotion rule: owner user id, uid, parent promotion rule uid,
 * the required total amount, a redemption price, an optional selection rule uid, an optional
 * purchase limit and an isWholeMulti flag. Field-backed members are virtual properties.
 * isWholeMulti is a non-virtual auto-property declared among the fields.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionProductRedemptionGroup : Entity
    {

        private int _userId;
        private long _uid;
        private long _promotionRuleUid;
        /// <summary>
        /// 此值为升序
        /// </summary>
        private decimal _requireTotalAmount;
        /// <summary>
        /// 兑换价格
        /// </summary>
        private decimal _redemptionPrice;
        /// <summary>
        /// 可重复限制
        /// </summary>
        private long? _promotionProductSelectionRuleUid;
        /// <summary>
        /// 限购次数
        /// </summary>
        private int? _limitTimes;
        /// <summary>
        /// 1 表示 整单加价购可叠加
        /// </summary>
        public int? isWholeMulti { get; set; }

        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }
     
        public virtual long promotionRuleUid
        {
            get { return _promotionRuleUid; }
            set { _promotionRuleUid = value; }
        }
     
        /// <summary>
        /// This is a non-nullable decimal, so an unset group reports 0 rather than null.
        /// </summary>
        public virtual decimal requireTotalAmount
        {
            get { return _requireTotalAmount; }
            set { _requireTotalAmount = value; }
        }

        public virtual decimal redemptionPrice
        {
            get { return _redemptionPrice; }
            set { _redemptionPrice = value; }
        }
     
        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public virtual long? promotionProductSelectionRuleUid
        {
            get { return _promotionProductSelectionRuleUid; }
            set { _promotionProductSelectionRuleUid = value; }
        }

        /// <summary>
        /// limitTimes stays null until assigned; nothing here counts uses or enforces the limit.
        /// </summary>
        public virtual int? limitTimes
        {
            get { return _limitTimes; }
            set { _limitTimes = value; }
        }
    }
}
