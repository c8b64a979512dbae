/*
 * Plain data holder for a point-to-money exchange setting: a uid, two non-nullable decimal figures
 * that read as 0 when unset, a nullable exchange mode and a nullable maximum percentage. Nothing
 * here converts points to money.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class CustomerPointExchangeAmount
    {
        private long uid;

        private decimal pointExchangeAmount;

        private decimal amountToExchange;

        private int? amountExchangeMode;

        private decimal? maxPercentage;

        public virtual long Uid { get { return uid; } set { uid = value; } }

        public virtual decimal PointExchangeAmount { get { return pointExchangeAmount; } set { pointExchangeAmount = value; } }

        public virtual decimal AmountToExchange { get { return amountToExchange; } set { amountToExchange = value; } }

        public virtual int? AmountExchangeMode { get { return amountExchangeMode; } set { amountExchangeMode = value; } }

        public virtual decimal? MaxPercentage { get { return maxPercentage; } set { maxPercentage = value; } }
    }
}
