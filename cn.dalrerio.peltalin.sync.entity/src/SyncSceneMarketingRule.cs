/*
 * Holds one scene marketing rule: identity, marketing and rule type codes, a required value, an
 * active window from startDatetime to endDatetime, a cron expression and excluded dates as text,
 * usage limits, channel and coupon or promotion switches, and notification settings for
 * consumption and reward over Wechat and Sms. Every field is plain get/set storage with no checks
 * or scheduling logic. Non-nullable members start at zero or DateTime.MinValue, and nullable ones
 * start at null.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncSceneMarketingRule : Entity
    {

        private long _uid = new long();
        public virtual long uid
        {
            get { return this._uid; }
            set { this._uid = value; }
        }

        private Int32 _userId = new Int32();
        public virtual Int32 userId
        {
            get { return this._userId; }
            set { this._userId = value; }
        }

        /// <summary>
        /// Short code; the meaning of its values is not defined in this class.
        /// </summary>
        private Int16 _marketingType = new Int16();
        public virtual Int16 marketingType
        {
            get { return this._marketingType; }
            set { this._marketingType = value; }
        }

        /// <summary>
        /// Decimal with no range check; zero is the default when unset.
        /// </summary>
        private decimal _requireValue = new decimal();
        public virtual decimal requireValue
        {
            get { return this._requireValue; }
            set { this._requireValue = value; }
        }

        /// <summary>
        /// new Int32?() is the same as null, so an unset limitDay reads null.
        /// </summary>
        private Int32? _limitDay = new Int32?();
        public virtual Int32? limitDay
        {
            get { return this._limitDay; }
            set { this._limitDay = value; }
        }

        /// <summary>
        /// new DateTime() yields DateTime.MinValue; nothing here checks that startDatetime comes
        /// before endDatetime.
        /// </summary>
        private DateTime _startDatetime = new DateTime();
        public virtual DateTime startDatetime
        {
            get { return this._startDatetime; }
            set { this._startDatetime = value; }
        }

        private DateTime _endDatetime = new DateTime();
        public virtual DateTime endDatetime
        {
            get { return this._endDatetime; }
            set { this._endDatetime = value; }
        }

        /// <summary>
        /// Kept as raw text; no parsing or validation of the expression happens in this class.
        /// </summary>
        private string _cronExpression = null;
        public virtual string cronExpression
        {
            get { return this._cronExpression; }
            set { this._cronExpression = value; }
        }

        /// <summary>
        /// A single string stored as is; no parsing happens here.
        /// </summary>
        private string _excludeDateTime = null;
        public virtual string excludeDateTime
        {
            get { return this._excludeDateTime; }
            set { this._excludeDateTime = value; }
        }

        private DateTime _createDateTime = new DateTime();
        public virtual DateTime createDateTime
        {
            get { return this._createDateTime; }
            set { this._createDateTime = value; }
        }

        private Int16? _doubleReward = new Int16?();
        public virtual Int16? doubleReward
        {
            get { return this._doubleReward; }
            set { this._doubleReward = value; }
        }

        /// <summary>
        /// Non-nullable Int16 starting at zero, unlike the nullable doubleReward above.
        /// </summary>
        private Int16 _enable = new Int16();
        public virtual Int16 enable
        {
            get { return this._enable; }
            set { this._enable = value; }
        }

        /// <summary>
        /// From here on the properties are not virtual, so a subclass cannot override them; this
        /// one's name also starts in uppercase, unlike the rest.
        /// </summary>
        private Int32? _customerCanUseTimes = null;
        public Int32? CustomerCanUseTimes
        {
            get { return this._customerCanUseTimes; }
            set { this._customerCanUseTimes = value; }
        }

        /// <summary>
        /// Nullable Int16 switches; null is kept apart from zero.
        /// </summary>
        public Int16? forEShop { get; set; }

        public Int16? forRShop { get; set; }

        /// <summary>
        /// Nullable integer codes starting as null; their meaning is not defined here.
        /// </summary>
        private Int32? _ruleType = new Int32?();
        public Int32? ruleType
        {
            get { return this._ruleType; }
            set { _ruleType = value; }
        }

        private Int32? _rfmRuleType = new Int32?();
        public Int32? rfmRuleType
        {
            get { return this._rfmRuleType; }
            set { _rfmRuleType = value; }
        }

        private Int32? _rfmRegionType = new Int32?();
        public Int32? rfmRegionType
        {
            get { return this._rfmRegionType; }
            set { this._rfmRegionType = value; }
        }

        private String _name = null;
        public String name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        /// <summary>
        /// Decimal amount stored beside the consumption notify settings below; no comparison is
        /// done here.
        /// </summary>
        private Decimal? _consumptionNotifyAmount = new Decimal?();
        public Decimal? consumptionNotifyAmount
        {
            get { return this._consumptionNotifyAmount; }
            set { this._consumptionNotifyAmount = value; }
        }

        /// <summary>
        /// Each channel has its own integer switch, so either can be on without the other.
        /// </summary>
        private Int32? _consumptionNotifyByWechat = null;
        public Int32? consumptionNotifyByWechat
        {
            get { return this._consumptionNotifyByWechat; }
            set { this._consumptionNotifyByWechat = value; }
        }

        private Int32? _consumptionNotifyBySms = null;
        public Int32? consumptionNotifyBySms
        {
            get { return this._consumptionNotifyBySms; }
            set { this._consumptionNotifyBySms = value; }
        }

        /// <summary>
        /// Signature and content are kept as separate strings; nothing here joins or checks them.
        /// </summary>
        private String _consumptionNotifySmsSignature = null;
        public String consumptionNotifySmsSignature
        {
            get { return this._consumptionNotifySmsSignature; }
            set { this._consumptionNotifySmsSignature = value; }
        }

        private String _consumptionSmsContent = null;
        public String consumptionSmsContent
        {
            get { return this._consumptionSmsContent; }
            set { this._consumptionSmsContent = value; }
        }

        /// <summary>
        /// Mirror of the consumption notify settings, kept in separate fields for the reward case.
        /// </summary>
        private Int32? _rewardNotifyByWechat = null;
        public Int32? rewardNotifyByWechat
        {
            get { return this._rewardNotifyByWechat; }
            set { this._rewardNotifyByWechat = value; }
        }

        private Int32? _rewardNotifyBySms = null;
        public Int32? rewardNotifyBySms
        {
            get { return this._rewardNotifyBySms; }
            set { this._rewardNotifyBySms = value; }
        }

        private String _rewardNotifySmsSignature = null;
        public String rewardNotifySmsSignature
        {
            get { return this._rewardNotifySmsSignature; }
            set { this._rewardNotifySmsSignature = value; }
        }

        private String _rewardSmsContent = null;
        public String rewardSmsContent
        {
            get { return this._rewardSmsContent; }
            set { this._rewardSmsContent = value; }
        }

        private Int16? _isIncludeAll = new Int16?();
        public Int16? isIncludeAll
        {
            get { return this._isIncludeAll; }
            set { this._isIncludeAll = value; }
        }

        public Int16? couponNotAllow { get; set; }

        public Int16? promotionNotAllow { get; set; }

        /// <summary>
        /// Held as a String here, while SyncHangOrder holds payMethodCode as Int32; no parsing
        /// happens in this class.
        /// </summary>
        public String payMethodCode { get; set; }

        public decimal? maxReward { get; set; }

        /// <summary>
        /// limitTimesType and limitTimes are stored side by side; nothing here counts uses against
        /// them.
        /// </summary>
        public Int32? limitTimesType { get; set; }

        public Int64? limitTimes { get; set; }




    }

}
