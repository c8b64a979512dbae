/*
 * Holds a customer point rule: whether points are earned and how, the amount that earns a point,
 * whether points can be spent and how, exchange amounts and thresholds, and flags that exclude
 * discounts, marketing activities or VIP prices from earning points. Most values sit in private
 * fields behind virtual properties. amountExchangeMode, maxPercentage, calculateRule,
 * maxExchangePointOnce and vipPriceNotPoint are non-virtual auto-properties. pointRewardType and
 * pointExchangeType are the only non-nullable members besides none, and both read 0 when unset.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncCustomerPointRule : Entity
    {
        private long? _uid;
        private int? _userId;
        private int? _enablePointReward;
        /// <summary>
        /// This field is non-nullable, unlike its neighbours, so an unset rule reads reward type 0,
        /// which cannot be told apart from an explicit 0.
        /// </summary>
        private int _pointRewardType;
        private decimal? _amountExchangePoint;
        private int? _enablePointExchange;
        /// <summary>
        /// Like pointRewardType, this defaults to 0 when never assigned.
        /// </summary>
        private int _pointExchangeType;
        private decimal? _pointExchangeAmount;
        private decimal? _pointExchangeOneProduct;
        private decimal? _amountToExchange;
        private decimal? _pointRewardRequiredAmount;
        private int? _barcodeProductPoint;
        private int? _shortfallExchangeable;
        private short? _discountNoPoint;
        private short? _marketingActivityNotPoint;

        /// <summary>
        /// 按金额兑换积分模式
        /// </summary>
        public short? amountExchangeMode
        {
            get;
            set;
        }

        /// <summary>
        /// 支持最大抵扣比例
        /// </summary>
        public decimal? maxPercentage
        {
            get;
            set;
        }

        /// <summary>
        /// 积分计算规则
        /// </summary>
        public short? calculateRule
        {
            get;
            set;
        }

        /// <summary>
        /// 单笔交易抵扣积分限制
        /// </summary>
        public decimal? maxExchangePointOnce
        {
            get;
            set;
        }

        public virtual long? uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        public virtual int? userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public virtual int? enablePointReward
        {
            get { return _enablePointReward; }
            set { _enablePointReward = value; }
        }

        public virtual int pointRewardType
        {
            get { return _pointRewardType; }
            set { _pointRewardType = value; }
        }

        public virtual decimal? amountExchangePoint
        {
            get { return _amountExchangePoint; }
            set { _amountExchangePoint = value; }
        }

        public virtual int? enablePointExchange
        {
            get { return _enablePointExchange; }
            set { _enablePointExchange = value; }
        }

        public virtual int pointExchangeType
        {
            get { return _pointExchangeType; }
            set { _pointExchangeType = value; }
        }

        public virtual decimal? pointExchangeAmount
        {
            get { return _pointExchangeAmount; }
            set { _pointExchangeAmount = value; }
        }

        public virtual decimal? pointExchangeOneProduct
        {
            get { return _pointExchangeOneProduct; }
            set { _pointExchangeOneProduct = value; }
        }

        public virtual decimal? amountToExchange
        {
            get { return _amountToExchange; }
            set { _amountToExchange = value; }
        }

        public virtual decimal? pointRewardRequiredAmount
        {
            get { return _pointRewardRequiredAmount; }
            set { _pointRewardRequiredAmount = value; }
        }

        public virtual int? barcodeProductPoint
        {
            get { return _barcodeProductPoint; }
            set { _barcodeProductPoint = value; }
        }

        /// <summary>
        /// discountNoPoint and marketingActivityNotPoint are short? flags, while enablePointReward
        /// and enablePointExchange are int?. Both kinds stay null until assigned.
        /// </summary>
        public virtual short? discountNoPoint
        {
            get { return _discountNoPoint; }
            set { _discountNoPoint = value; }
        }

        public virtual short? marketingActivityNotPoint
        {
            get { return _marketingActivityNotPoint; }
            set { _marketingActivityNotPoint = value; }
        }

        public virtual int? shortfallExchangeable
        {
            get { return _shortfallExchangeable; }
            set { _shortfallExchangeable = value; }
        }

        /// <summary>
        /// This field is declared after the properties and holds its value as one string; any
        /// parsing is left to callers.
        /// </summary>
        private string _paymethods;

        /// <summary>
        /// This property is not virtual, unlike the field-backed properties above it.
        /// </summary>
        public string paymethods
        {
            get { return _paymethods; }
            set { _paymethods = value; }
        }
        /// <summary>
        /// 0 不允许(默认) 1允许
        /// </summary>
        public short? vipPriceNotPoint
        {
            get;
            set;
        }
    }
}
