/*
 * Holds a store's customer-point settings in two groups: earning points on a sale (enable flag,
 * reward type, amount per point, required amount, barcode-product flag, discount flag, VIP-price
 * flag, calculation rule) and spending points against payment (enable flag, exchange type,
 * amounts, mode, maximum percentage, most points per use, shortfall flag). The only logic is
 * noBarcodeProductCanGaintPoint, which reads one flag; the other values are read and applied by
 * callers.
 */
using cn.dalrerio.peltalin.checkout.util;

namespace cn.dalrerio.peltalin.checkout.domain
{
    public class CustomerPointRule
    {
        /// <summary>
        /// The non-nullable int flags read as 0 when unset, while the nullable ones read as null,
        /// so callers must tell "not set" from 0 only for the nullable ones.
        /// </summary>
        private int enablePointReward;

        private int pointRewardType;

        private decimal? amountExchangePoint;

        private int enablePointExchange;

        private int pointExchangeType;

        private decimal? pointExchangeAmount;

        private decimal? pointExchangeOneProduct;

        private long uid;

        private decimal? pointRewardRequiredAmount;

        private int barcodeProductPoint;

        private decimal? amountToExchange;

        private int discountNoPoint;


        /// <summary>
        /// Nullable like the other settings declared after it, so a rule loaded without these
        /// values reports null for them rather than 0.
        /// </summary>
        private int? shortfallExchangeable;

        private int? amountExchangeMode;

        private decimal? maxPercentage;

        private int? vipPriceNotPoint;

        private int? calculateRule;

        /// <summary>
        /// Nullable cap on the points spent in one exchange; no code here applies it.
        /// </summary>
        private decimal? maxExchangePointOnce;

        public virtual int EnablePointReward { get { return enablePointReward; } set { enablePointReward = value; } }

        public virtual int PointRewardType { get { return pointRewardType; } set { pointRewardType = value; } }

        public virtual decimal? AmountExchangePoint { get { return amountExchangePoint; } set { amountExchangePoint = value; } }

        public virtual int? ShortfallExchangeable { get { return shortfallExchangeable; } set { shortfallExchangeable = value; } }

        public virtual int DiscountNoPoint { get { return discountNoPoint; } set { discountNoPoint = value; } }

        //积分兑换抵消部分支付 begin
        public virtual int EnablePointExchange { get { return enablePointExchange; } set { enablePointExchange = value; } }

        public virtual int PointExchangeType { get { return pointExchangeType; } set { pointExchangeType = value; } }

        public virtual decimal? PointExchangeAmount { get { return pointExchangeAmount; } set { pointExchangeAmount = value; } }

        public virtual decimal? PointExchangeOneProduct { get { return pointExchangeOneProduct; } set { pointExchangeOneProduct = value; } }

        public virtual long Uid { get { return uid; } set { uid = value; } }

        public virtual decimal? PointRewardRequiredAmount { get { return pointRewardRequiredAmount; } set { pointRewardRequiredAmount = value; } }

        public virtual int BarcodeProductPoint { get { return barcodeProductPoint; } set { barcodeProductPoint = value; } }
        ///积分兑换金钱的比例关系
        public virtual decimal? AmountToExchange { get { return amountToExchange; } set { amountToExchange = value; } }
        ///兑换方式
        public virtual int? AmountExchangeMode { get { return amountExchangeMode; } set { amountExchangeMode = value; } }
        ///最大可抵消百分比
        public virtual decimal? MaxPercentage { get { return maxPercentage; } set { maxPercentage = value; } }

        public virtual int? VipPriceNotPoint { get { return vipPriceNotPoint; } set { vipPriceNotPoint = value; } }

        public virtual int? CalculateRule { get { return calculateRule; } set { calculateRule = value; } }

        public virtual decimal? MaxExchangePointOnce { get { return maxExchangePointOnce; } set { maxExchangePointOnce = value; } }

        /// <summary>
        /// Returns true only when barcodeProductPoint equals 1 by NumberUtil.Equals; since the
        /// field is a non-nullable int, an unset rule holds 0 and so returns false.
        /// </summary>
        public virtual bool noBarcodeProductCanGaintPoint()
        {
            return NumberUtil.Equals(1, barcodeProductPoint);
        }
    }
}
