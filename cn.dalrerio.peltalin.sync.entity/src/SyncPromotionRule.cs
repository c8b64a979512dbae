/*
 * Keeps the header settings of one promotion rule: its kind, validity window, channel and customer
 * flags, schedule text, exclusions, stacking limits, and links to a coupon and a shopping card
 * rule. Values are stored as assigned, with no validation or parsing. Flags are mostly
 * non-nullable ints that read 0 on a fresh instance, while the dates, the uid and several limits
 * are nullable.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Header of a promotion rule; the detail tables refer back to it through
    /// promotionRuleUid. The type string decides which of those tables apply.
    /// </summary>
    public class SyncPromotionRule:Entity
    {
        /// <summary>
        /// paymethods and modes are plain strings held as given. modes is virtual and paymethods is
        /// not, and neither has a backing field.
        /// </summary>
        public string paymethods { get; set; }
		public virtual string modes { get; set; }
		/// <summary>
		/// Nullable; null and 0 are different stored states, and nothing here enforces either.
		/// </summary>
		public int? customerLimitTimes { get; set; }
		public int? sortValue { get; set; }
		private int _userId;
		/// <summary>
		/// Free text, not an enum: any string, including one outside the documented list or
		/// differing only in case, is stored unchanged.
		/// </summary>
		private string _type;
		private int _enable;
		private string _name;
		/// <summary>
		/// Nullable range ends. The class does not check that start comes before end, and null on
		/// either side can be stored.
		/// </summary>
		private DateTime? _startDatetime;
		private DateTime? _endDatetime;
		/// <summary>
		/// Nullable key while userId is a plain int, so a rule with no uid yet reads null here.
		/// </summary>
		private long? _uid;
		/// <summary>
		/// forRShop and forEShop are separate ints, so a rule can be marked for both channels, for
		/// one, or for neither.
		/// </summary>
		private int _forRShop;
		private int _forEShop;
		private long? _promotionCouponUid;
		private int _forCustomer;
		private int _enjoyCustomerDiscount;
		/// <summary>
		/// Kept as text; nothing in this class parses the cron expression or excludeDateTime.
		/// </summary>
		private string _cronExpression;        
		private string _excludeDateTime;
		/// <summary>
		/// Decimal? multiple; null differs from 0, and nothing here caps it.
		/// </summary>
		private Decimal? _maxDiscountableQuantity;
		/// <summary>
		/// short, not nullable, so an unset rule reads 0.
		/// </summary>
		private short _discountHighPriceProductFirst;
		private int? _useType;
		/// <summary>
		/// This user id and shoppingCardRuleUid are both nullable and set independently, so one can
		/// be present without the other.
		/// </summary>
		private int? _shoppingCardRuleUserId;
		private long? _shoppingCardRuleUid;

        #region Property
        public virtual int userId
        {
            set { _userId = value; }
            get { return _userId; }
        }
		/// <summary>
        /// 促销类型 SINGLE单品 SORT类型 CASHBACK满返现 GIFT优惠券 MULTIGIFT买赠品 REDEMPTION换购 DISCOUNTPRODUCT 商品折扣
        /// </summary>
		public virtual string type
        {
            set { _type = value; }
            get { return _type; }
        }
		/// <summary>
        /// 该促销规则是否有效
        /// </summary>
		public virtual int enable
        {
            set { _enable = value; }
            get { return _enable; }
        }
		/// <summary>
        /// 规则名称
        /// </summary>
		public virtual string name
        {
            set { _name = value; }
            get { return _name; }
        }
		/// <summary>
        /// 规则起始日期
        /// </summary>
		public virtual DateTime? startDatetime
        {
            set { _startDatetime = value; }
            get { return _startDatetime; }
        }
		/// <summary>
        /// 规则到期日期
        /// </summary>
		public virtual DateTime? endDatetime
        {
            set { _endDatetime = value; }
            get { return _endDatetime; }
        }
		public virtual long? uid
        {
            set { _uid = value; }
            get { return _uid; }
        }
		/// <summary>
        /// 是否对零售生效
        /// </summary>
		public virtual int forRShop
        {
            set { _forRShop = value; }
            get { return _forRShop; }
        }
		/// <summary>
        /// 是否对电商生效
        /// </summary>
		public virtual int forEShop
        {
            set { _forEShop = value; }
            get { return _forEShop; }
        }
		/// <summary>
        /// 触发优惠券满减
        /// </summary>
		public virtual long? promotionCouponUid
        {
            set { _promotionCouponUid = value; }
            get { return _promotionCouponUid; }
        }
		/// <summary>
        /// 是否为会员限制
        /// </summary>
		public virtual int forCustomer
        {
            set { _forCustomer = value; }
            get { return _forCustomer; }
        }
		/// <summary>
        /// 是否会员等级价
        /// </summary>
		public virtual int enjoyCustomerDiscount
        {
            set { _enjoyCustomerDiscount = value; }
            get { return _enjoyCustomerDiscount; }
        }
		/// <summary>
        /// 促销规则的cron表达式
        /// </summary>
		public virtual string cronExpression
        {
            set { _cronExpression = value; }
            get { return _cronExpression; }
        }
		/// <summary>
        /// 排除时间段
        /// </summary>
		public virtual string excludeDateTime
        {
            set { _excludeDateTime = value; }
            get { return _excludeDateTime; }
        }		
		/// <summary>
        /// 商品最大叠加倍数
        /// </summary>
		public virtual Decimal? maxDiscountableQuantity
        {
            set { _maxDiscountableQuantity = value; }
            get { return _maxDiscountableQuantity; }
        }
		/// <summary>
        /// 是否高价优先打折
        /// </summary>
		public virtual short discountHighPriceProductFirst
        {
            set { _discountHighPriceProductFirst = value; }
            get { return _discountHighPriceProductFirst; }
        }
		/// <summary>
        /// 促销适用类型 0-全部商品 1-选中商品
        /// </summary>
		public int? useType
        {
            set { _useType = value; }
            get { return _useType; }
        }
		/// <summary>
        /// 购物卡所属租户
        /// </summary>
		public int? shoppingCardRuleUserId
        {
            set { _shoppingCardRuleUserId = value; }
            get { return _shoppingCardRuleUserId; }
        }
		/// <summary>
        /// 购物卡规则
        /// </summary>
		public long? shoppingCardRuleUid
        {
            set { _shoppingCardRuleUid = value; }
            get { return _shoppingCardRuleUid; }
        }
        #endregion
    }


}
