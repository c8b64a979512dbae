/*
 * Holds the input state for one discount calculation: the basket, customer, user ids, sales type
 * and mode, whole-order discount, price and deduction overrides, rounding, fee rates, payment
 * methods and a property bag. Rules receive it through SingleDiscountRule.calculate and read its
 * settings. The getters return the stored instances, so lists and objects read from it are changed
 * in place and every holder of the context sees the change. Basket, Customer, PropertyBag and the
 * lists are non-null from construction; ChoosePaymethods, Mode, HandlerContext and the entire
 * overrides start null.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.discount.handler;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.domain;

namespace cn.dalrerio.peltalin.checkout.vo
{

    public class DiscountContext
    {

        /// <summary>
        /// 是否停止计算
        /// </summary>
        public bool IsStopCalculate { get; set; } = false;
        /// <summary>
        /// The constructor sets this to the current time cut to the minute. The DiscountDate setter
        /// stores any value as given and does no truncation.
        /// </summary>
        private System.DateTime discountDate;

        /// <summary>
        /// 计算模式
        /// </summary>
        private string mode;

        /// <summary>
        /// Starts null and is only assigned through HandlerContext.
        /// </summary>
        private DiscountHandlerContext handlerContext;

        /// <summary>
        /// A fresh empty Basket exists from construction, so Basket reads non-null unless a caller
        /// sets null.
        /// </summary>
        private Basket basket = new Basket();

        private Customer customer = new Customer();

        /// <summary>
        /// userId and rootUserId both stay 0 until they are set.
        /// </summary>
        private int userId = 0;

        private int rootUserId = 0;

        /// <summary>
        /// 对应销售交易类型
        /// </summary>
        private SalesType salesType = cn.dalrerio.peltalin.checkout.vo.SalesType.SALE;

        /// <summary>
        /// 对应零售批发类型
        /// </summary>
        private SalesMode salesMode = cn.dalrerio.peltalin.checkout.vo.SalesMode.retail;

        /// <summary>
        /// Created once and exposed only through a getter, so the same bag lasts as long as the
        /// context does. Callers add entries to it; they cannot replace it.
        /// </summary>
        private PropertyBag propertyBag = new PropertyBag();

        /// <summary>
        /// Basket项目优惠时的合并&amp;拆分方式
        /// </summary>
        private BasketItemDiscountMergeType mergeOrSplitType = BasketItemDiscountMergeType.MERGE;

        public DiscountContext()
        {
            // 取 yy-MM-dd HH:mm的日期
            System.DateTime now = DateTime.Now;
            // DateTime.Now is local time. Seconds and smaller parts are dropped, so 14:05:37.250
            // becomes 14:05:00 on the same day.
            this.discountDate = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
        }

        /// <summary>
        /// Defaults to MERGE.
        /// </summary>
        public virtual BasketItemDiscountMergeType MergeOrSplitType
        {
            get { return mergeOrSplitType; }
            set { this.mergeOrSplitType = value; }
        }

        /// <summary>
        /// 限次促销
        /// </summary>
        private List<PromotionLimit> promotionLimits = new List<PromotionLimit>();

        /// <summary>
        /// The setter swaps in a whole new list. The getter hands out the stored list, so anything
        /// added through it is visible to every holder of this context.
        /// </summary>
        public virtual List<PromotionLimit> PromotionLimits
        {
            get { return promotionLimits; }
            set { this.promotionLimits = value; }
        }

        /// <summary>
        /// 是否只用计杂通卡计算
        /// 1.填满杂通卡混合不会使用因其他优惠导致未满的产品在杂通卡整体满足时带回，只有全为杂通卡金额时计算杂通卡
        /// 2.全为杂通卡消费时不用匹配杂通卡模式
        /// </summary>
        private bool isOnlyPassProduct = false;

        public virtual bool IsOnlyPassProduct
        {
            get { return isOnlyPassProduct; }
            set { this.isOnlyPassProduct = value; }
        }

        /// <summary>
        /// 折扣券id匹配集合
        /// </summary>
        private DiscountCredential discountCredential = new DiscountCredential();

        /// <summary>
        /// Read-only: the credential made when the field is initialized can be filled in, but it
        /// can never be replaced.
        /// </summary>
        public virtual DiscountCredential DiscountCredential
        {
            get { return discountCredential; }
        }

        /// <summary>
        /// 折扣券匹配
        /// </summary>
        private ExpectedMatchingRule expectedRule = new ExpectedMatchingRule();

        public virtual ExpectedMatchingRule ExpectedRule
        {
            get { return expectedRule; }
            set { this.expectedRule = value; }
        }

        /**
         * 需要清零的支付方式类型
         */
        private string balanceWipeLimitPayMethods;

        /// <summary>
        /// A single string that is null until set; this class never parses it.
        /// </summary>
        public virtual string BalanceWipeLimitPayMethods
        {
            get { return balanceWipeLimitPayMethods; }
            set { this.balanceWipeLimitPayMethods = value; }
        }

        public virtual DiscountHandlerContext HandlerContext
        {
            get { return handlerContext; }
            set { this.handlerContext = value; }
        }

        public virtual int UserId
        {
            get { return userId; }
            set { this.userId = value; }
        }

        /// <summary>
        /// 根账户ID
        /// </summary>
        public virtual int RootUserId
        {
            get { return rootUserId; }
            set { this.rootUserId = value; }
        }

        public virtual Basket Basket
        {
            get { return basket; }
            set { this.basket = value; }
        }


        public virtual Customer Customer
        {
            get { return customer; }
            set { this.customer = value; }
        }

        private bool applyPassProduct;

        public virtual bool ApplyPassProduct
        {
            get { return applyPassProduct; }
            set { this.applyPassProduct = value; }
        }

        private bool applyCustomerPoint;

        public virtual bool ApplyCustomerPoint
        {
            get { return applyCustomerPoint; }
            set { this.applyCustomerPoint = value; }
        }

        private int passProductCalMethod = 0;

        public virtual int PassProductCalMethod
        {
            get { return passProductCalMethod; }
            set { this.passProductCalMethod = value; }
        }

        /// <summary>
        /// Null means no whole-order discount was entered; isOpenEntireDiscount also treats exactly
        /// 100 as off.
        /// </summary>
        private Nullable<decimal> entireDiscount;

        public virtual Nullable<decimal> EntireDiscount
        {
            get { return entireDiscount; }
            set { this.entireDiscount = value; }
        }

        private Nullable<decimal> entirePrice;

        public virtual Nullable<decimal> EntirePrice
        {
            get { return entirePrice; }
            set { this.entirePrice = value; }
        }

        private Nullable<decimal> entireDeductAmount;

        public virtual Nullable<decimal> EntireDeductAmount
        {
            get { return entireDeductAmount; }
            set { this.entireDeductAmount = value; }
        }

        /// <summary>
        /// True whenever a value is set, including 0. Only null means off.
        /// </summary>
        public virtual bool isOpenEntirePrice()
        {
            return entirePrice.HasValue;
        }

        /// <summary>
        /// Like isOpenEntirePrice, a deduction of 0 still counts as open.
        /// </summary>
        public virtual bool isOpenEntireDeductAmount()
        {
            return entireDeductAmount.HasValue;
        }

        /// <summary>
        /// Needs a value other than 100. A value of 90 gives true, while 100 and null give false.
        /// Decimal comparison ignores scale, so 100.00 also gives false.
        /// </summary>
        public virtual bool isOpenEntireDiscount()
        {
            return entireDiscount.HasValue && entireDiscount.Value.CompareTo(100) != 0;
        }

        /// <summary>
        /// 取整方式
        /// </summary>
        private RoundingType roundingType = cn.dalrerio.peltalin.checkout.vo.RoundingType.NONE;

        /// <summary>
        /// Defaults to NONE.
        /// </summary>
        public virtual RoundingType RoundingType
        {
            get { return roundingType; }
            set { this.roundingType = value; }
        }

        /// <summary>
        /// Defaults to 0 rather than null, and ServiceFeeRate does the same, so readers get a
        /// number until a caller assigns null.
        /// </summary>
        private Nullable<decimal> taxFeeRate = 0M;

        public virtual Nullable<decimal> TaxFeeRate
        {
            get { return taxFeeRate; }
            set { this.taxFeeRate = value; }
        }

        private Nullable<decimal> serviceFeeRate = 0M;

        public virtual Nullable<decimal> ServiceFeeRate
        {
            get { return serviceFeeRate; }
            set { this.serviceFeeRate = value; }
        }

        public virtual DateTime DiscountDate
        {
            get { return discountDate; }
            set { this.discountDate = value; }
        }

        /// <summary>
        /// Starts as an empty list, never null.
        /// </summary>
        private List<long> expectedCustomerPassProductUids = new List<long>();


        public virtual List<long> ExpectedCustomerPassProductUids
        {
            get { return expectedCustomerPassProductUids; }
            set { this.expectedCustomerPassProductUids = value; }
        }

        /// <summary>
        /// 附加费率项目描述
        /// </summary>
        private IList<AdditionalRatePriceItem> additionalRatePriceItems = new List<AdditionalRatePriceItem>();

        /// <summary>
        /// Replacing this list also replaces the list that setAdditionalRatePriceItem searches and
        /// adds to.
        /// </summary>
        public virtual IList<AdditionalRatePriceItem> AdditionalRatePriceItems
        {
            get { return additionalRatePriceItems; }
            set { this.additionalRatePriceItems = value; }
        }

        /// <summary>
        /// Inserts or updates a rate by name. It finds the first existing item whose name matches
        /// without regard to case, so 'Tip' matches 'TIP', and creates and appends a new item only
        /// when none matches. The found or new item gets the given rate, which may be null. Returns
        /// this so calls can be chained.
        /// </summary>
        public virtual DiscountContext setAdditionalRatePriceItem(string additionalFeeName, decimal? additionalFeeRate)
        {
            AdditionalRatePriceItem additionalRatePriceItem = null;
            foreach (AdditionalRatePriceItem item in additionalRatePriceItems)
            {
                // 不分大小写
                if (item.Name.Equals(additionalFeeName, StringComparison.OrdinalIgnoreCase))
                {
                    additionalRatePriceItem = item;
                    break;
                }
            }
            // 没有就创建附加费率
            if (additionalRatePriceItem == null)
            {
                // A new item keeps the caller's spelling. A later call that differs only in case
                // updates this item instead of adding a second one.
                additionalRatePriceItem = new AdditionalRatePriceItem();
                additionalRatePriceItem.Name = additionalFeeName;
                additionalRatePriceItems.Add(additionalRatePriceItem);
            }
            additionalRatePriceItem.Rate = additionalFeeRate;
            return this;
        }

        public virtual SalesMode SalesMode
        {
            get { return salesMode; }
            set { this.salesMode = value; }
        }

        /// <summary>
        /// Defaults to SALE, and SalesMode defaults to retail.
        /// </summary>
        public virtual SalesType SalesType
        {
            get { return salesType; }
            set { this.salesType = value; }
        }

        /// <summary>
        /// 是否执行积分兑换商品和加价购的业务处理
        /// </summary>
        private bool applyPointExchangeProductAndMoneyRule = false;

        public virtual bool ApplyPointExchangeProductAndMoneyRule
        {
            get { return applyPointExchangeProductAndMoneyRule; }
            set { this.applyPointExchangeProductAndMoneyRule = value; }
        }

        /// <summary>
        /// 业务数据属性存储
        /// </summary>
        public virtual PropertyBag PropertyBag
        {
            get { return propertyBag; }
        }


        private bool passProductShallAutoMatch = true;

        /// <summary>
        /// Defaults to true, unlike the other boolean switches here, which start false.
        /// </summary>
        public virtual bool PassProductShallAutoMatch
        {
            get { return passProductShallAutoMatch; }
            set { this.passProductShallAutoMatch = value; }
        }

        /// <summary>
        /// 全部支付方式
        /// </summary>
        private IList<Paymethod> paymethods = new List<Paymethod>();

        public virtual IList<Paymethod> Paymethods
        {
            get { return paymethods; }
            set { this.paymethods = value; }
        }

        /// <summary>
        /// 已选支付方式
        /// </summary>
        private IList<Paymethod> choosePaymethods;
        /// <summary>
        /// Has no initializer, so it reads null until set. It is also not virtual, unlike most
        /// properties here.
        /// </summary>
        public IList<Paymethod> ChoosePaymethods
        {
            get { return choosePaymethods; }
            set { this.choosePaymethods = value; }
        }
        /// <summary>
        /// Starts null; there is no default mode.
        /// </summary>
        public virtual string Mode
        {
            get { return mode; }
            set { this.mode = value; }
        }
    }
}
