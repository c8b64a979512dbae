/*
 * Keeps every setting and counter of one coupon definition: validity dates and daily times,
 * printing triggers, sale and free-claim limits, custom code options and usage caps. Each property
 * stores and returns one value with no check. Counters such as usedQuantity or soldQuantity are
 * never compared with their limits here, and any int, including a negative one, is kept as given.
 * Flags are ints, mostly nullable, so each can be null as well as 0 or 1.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPromotionCoupon:Entity
    {
		/// <summary>
		/// Three independent nullable auto-properties. Setting one never fills the others, so a
		/// reader can meet a uid without its user id or order index.
		/// </summary>
		public long? customCodeCategoryUid { get; set; }
		public int? customCodeCategoryUserId { get; set; }
		public int? customCodeCategoryOrderIndex { get; set; }
        /// <summary>
        /// A short? flag, so null is possible besides 0 and 1, and readers must decide how a
        /// missing value counts.
        /// </summary>
        public short? countAmountInUse { get; set; }//优惠券金额是否计入交易
        /// <summary>
        /// Lowercase decimal is the same type as the Decimal used elsewhere in this class.
        /// </summary>
        public decimal? couponIncomeValue { get; set; }
        private int _userId;
		/// <summary>
		/// Non-nullable int: an instance created with new and never assigned reads 0 here, not
		/// null.
		/// </summary>
		private int _enable;
		/// <summary>
		/// Name and description are free text with no length or null checks.
		/// </summary>
		private string _name;
		private DateTime? _startDate;
		private DateTime? _endDate;
		/// <summary>
		/// These TimeSpan? values carry no date part and are kept apart from startDate and endDate.
		/// Nothing in the class checks that the begin time comes before the end time.
		/// </summary>
		private TimeSpan? _avaliableBeginTime;
		private TimeSpan? _avaliableEndTime;
		/// <summary>
		/// Non-nullable long; it reads 0 when never assigned.
		/// </summary>
		private long _uid;
		private string _description;
		private int? _avaliableQuantity;
		/// <summary>
		/// Both printing triggers are plain int, so they cannot be null or hold fractions. An
		/// amount such as 99.5 fits requiredAmount, which is Decimal?, but not
		/// printingRequireAmount.
		/// </summary>
		private int _printingRequireCustomer;
		private int _printingRequireAmount;
		/// <summary>
		/// Nullable length; nothing here generates codes or bounds the value.
		/// </summary>
		private int? _codeLength;
		/// <summary>
		/// Minimum spend as Decimal?. Null and 0 are distinct, and the class never compares it with
		/// any purchase.
		/// </summary>
		private Decimal? _requiredAmount;
		/// <summary>
		/// The template is stored as text; nothing here renders or validates it.
		/// </summary>
		private string _couponTemplate;
		/// <summary>
		/// The created, used, sold and got counts are independent nullable ints. The class never
		/// increments them or compares them with avaliableQuantity, sellQuantity or getQuantity.
		/// </summary>
		private int? _createdQuantity;
		private int? _usedQuantity;
		private int? _canUseJustInTime;
		/// <summary>
		/// beginDays and avaliableDays are day counts held as int?; no date arithmetic happens in
		/// this class.
		/// </summary>
		private int? _beginDays;
		private int? _avaliableDays;
		private int? _printable;
		/// <summary>
		/// salable and clientSalable are separate flags, so a coupon can carry one without the
		/// other.
		/// </summary>
		private int? _salable;
		private int? _clientSalable;
		/// <summary>
		/// Nullable price; null and 0 are different stored states.
		/// </summary>
		private Decimal? _sellingPrice;
		private int? _sellQuantity;
		private int? _soldQuantity;
		/// <summary>
		/// The per-person limits for selling and claiming are separate fields. Null and 0 are
		/// distinct, and nothing here says which one means unlimited.
		/// </summary>
		private int? _sellPersonLimit;
		private int? _getable;
		private int? _getQuantity;
		private int? _gotQuantity;
		private int? _getPersonLimit;
		private string _defaultImagePath;
		/// <summary>
		/// Flag paired with customCode; the string is stored whether or not this flag is set.
		/// </summary>
		private int? _enableCustomCode;
		private string _customCode;
		private int? _ruleAssignedUserCanUse;
		/// <summary>
		/// The limit-type fields pick a scope, and the times or amount fields give the cap. The
		/// class keeps them independent, so a type of 1 with a null cap can be stored.
		/// </summary>
		private int? _usageLimitType;
		private int? _usageLimitTimes;
		private int? _usageLimitAmountType;
		private Decimal? _usageLimitAmount;

        #region Property
        public virtual int userId
        {
            set { _userId = value; }
            get { return _userId; }
        }
		/// <summary>
        /// 优惠券有效状态
        /// </summary>
		public virtual int enable
        {
            set { _enable = value; }
            get { return _enable; }
        }
		/// <summary>
        /// 优惠券名称
        /// </summary>
		public virtual string name
        {
            set { _name = value; }
            get { return _name; }
        }
		/// <summary>
        /// 优惠券起始日期
        /// </summary>
		public virtual DateTime? startDate
        {
            set { _startDate = value; }
            get { return _startDate; }
        }
		/// <summary>
        /// 优惠券到期日期
        /// </summary>
		public virtual DateTime? endDate
        {
            set { _endDate = value; }
            get { return _endDate; }
        }
		/// <summary>
        /// 优惠券可用开始时间
        /// </summary>
		public virtual TimeSpan? avaliableBeginTime
        {
            set { _avaliableBeginTime = value; }
            get { return _avaliableBeginTime; }
        }
		/// <summary>
        /// 优惠券可用截止时间
        /// </summary>
		public virtual TimeSpan? avaliableEndTime
        {
            set { _avaliableEndTime = value; }
            get { return _avaliableEndTime; }
        }
		public virtual long uid
        {
            set { _uid = value; }
            get { return _uid; }
        }
		/// <summary>
        /// 优惠券简介
        /// </summary>
		public virtual string description
        {
            set { _description = value; }
            get { return _description; }
        }
		/// <summary>
        /// 可用总数量
        /// </summary>
		public virtual int? avaliableQuantity
        {
            set { _avaliableQuantity = value; }
            get { return _avaliableQuantity; }
        }
		/// <summary>
        /// 打印下一张优惠券所需要的客户数
        /// </summary>
		public virtual int printingRequireCustomer
        {
            set { _printingRequireCustomer = value; }
            get { return _printingRequireCustomer; }
        }
		/// <summary>
        /// 打印下一张优惠券所需要的消费金额
        /// </summary>
		public virtual int printingRequireAmount
        {
            set { _printingRequireAmount = value; }
            get { return _printingRequireAmount; }
        }
		/// <summary>
        /// 优惠券随机密码长度
        /// </summary>
		public virtual int? codeLength
        {
            set { _codeLength = value; }
            get { return _codeLength; }
        }
		/// <summary>
        /// 使用优惠券所需最低消费
        /// </summary>
		public virtual Decimal? requiredAmount
        {
            set { _requiredAmount = value; }
            get { return _requiredAmount; }
        }
		/// <summary>
        /// 优惠券打印模板
        /// </summary>
		public virtual string couponTemplate
        {
            set { _couponTemplate = value; }
            get { return _couponTemplate; }
        }
		/// <summary>
        /// 已经生成数量
        /// </summary>
		public virtual int? createdQuantity
        {
            set { _createdQuantity = value; }
            get { return _createdQuantity; }
        }
		/// <summary>
        /// 已经使用数量
        /// </summary>
		public virtual int? usedQuantity
        {
            set { _usedQuantity = value; }
            get { return _usedQuantity; }
        }
		/// <summary>
        /// 是否允许打印后立即可用
        /// </summary>
		public virtual int? canUseJustInTime
        {
            set { _canUseJustInTime = value; }
            get { return _canUseJustInTime; }
        }
		/// <summary>
        /// 打印下一天后生效
        /// </summary>
		public virtual int? beginDays
        {
            set { _beginDays = value; }
            get { return _beginDays; }
        }
		/// <summary>
        /// 有效旗数为天数
        /// </summary>
		public virtual int? avaliableDays
        {
            set { _avaliableDays = value; }
            get { return _avaliableDays; }
        }
		/// <summary>
        /// 优惠券是否有打印设置
        /// </summary>
		public virtual int? printable
        {
            set { _printable = value; }
            get { return _printable; }
        }
		/// <summary>
        /// 是否可售卖
        /// </summary>
		public virtual int? salable
        {
            set { _salable = value; }
            get { return _salable; }
        }
		/// <summary>
        /// 是否可在网店销售
        /// </summary>
		public virtual int? clientSalable
        {
            set { _clientSalable = value; }
            get { return _clientSalable; }
        }
		/// <summary>
        /// 销售价格
        /// </summary>
		public virtual Decimal? sellingPrice
        {
            set { _sellingPrice = value; }
            get { return _sellingPrice; }
        }
		/// <summary>
        /// 售卖总量
        /// </summary>
		public virtual int? sellQuantity
        {
            set { _sellQuantity = value; }
            get { return _sellQuantity; }
        }
		/// <summary>
        /// 已售卖量
        /// </summary>
		public virtual int? soldQuantity
        {
            set { _soldQuantity = value; }
            get { return _soldQuantity; }
        }
		/// <summary>
        /// 限购数量
        /// </summary>
		public virtual int? sellPersonLimit
        {
            set { _sellPersonLimit = value; }
            get { return _sellPersonLimit; }
        }
		/// <summary>
        /// 网络免费领取开关
        /// </summary>
		public virtual int? getable
        {
            set { _getable = value; }
            get { return _getable; }
        }
		/// <summary>
        /// 可领取数量
        /// </summary>
		public virtual int? getQuantity
        {
            set { _getQuantity = value; }
            get { return _getQuantity; }
        }
		/// <summary>
        /// 已领取数量
        /// </summary>
		public virtual int? gotQuantity
        {
            set { _gotQuantity = value; }
            get { return _gotQuantity; }
        }
		/// <summary>
        /// 每人可领取数量
        /// </summary>
		public virtual int? getPersonLimit
        {
            set { _getPersonLimit = value; }
            get { return _getPersonLimit; }
        }
		/// <summary>
        /// 默认图片
        /// </summary>
		public virtual string defaultImagePath
        {
            set { _defaultImagePath = value; }
            get { return _defaultImagePath; }
        }
		/// <summary>
        /// 开启自定义编码
        /// </summary>
		public virtual int? enableCustomCode
        {
            set { _enableCustomCode = value; }
            get { return _enableCustomCode; }
        }
		/// <summary>
        /// 优惠券自定义规则
        /// </summary>
		public virtual string customCode
        {
            set { _customCode = value; }
            get { return _customCode; }
        }
		/// <summary>
        /// 是否金额/产品适用了规则的指定用户
        /// </summary>
		public virtual int? ruleAssignedUserCanUse
        {
            set { _ruleAssignedUserCanUse = value; }
            get { return _ruleAssignedUserCanUse; }
        }
		/// <summary>
        /// 使用总数限定类型(0：不限；1：每自然年限制)
        /// </summary>
		public virtual int? usageLimitType
        {
            set { _usageLimitType = value; }
            get { return _usageLimitType; }
        }
		/// <summary>
        /// 优惠券可使用次数
        /// </summary>
		public virtual int? usageLimitTimes
        {
            set { _usageLimitTimes = value; }
            get { return _usageLimitTimes; }
        }
		/// <summary>
        /// 优惠金额上限类型(0：不限；1：每自然年限制)
        /// </summary>
		public int? usageLimitAmountType
        {
            // usageLimitAmountType and usageLimitAmount are not virtual, unlike most properties in
            // this class, so derived types cannot override them.
            set { _usageLimitAmountType = value; }
            get { return _usageLimitAmountType; }
        }
		/// <summary>
        /// 优惠券可优惠金额上限
        /// </summary>
		public Decimal? usageLimitAmount
        {
            set { _usageLimitAmount = value; }
            get { return _usageLimitAmount; }
        }
        #endregion
        /// <summary>
        /// Auto-property outside the Property region with no backing field, kept as a single string
        /// whose format is not defined here.
        /// </summary>
        public string payMethodLimit { get; set; }
    }


}
