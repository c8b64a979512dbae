/*
 * Carries one point-exchange line: a gift quantity plus optional amount and point values, with
 * Clone giving an independent copy.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class CustomerPointExchangeRuleItem
    {
        private long uid;

		private decimal giftQuantity;

		/// <summary>
		/// Nullable, so an unset value stays distinct from zero.
		/// </summary>
		private decimal? amountToExchange;

		private decimal? pointToExchange;

        public virtual decimal? PointToExchange
        {
            get { return pointToExchange; }
            set { pointToExchange = value; }
        }

        public virtual decimal? AmountToExchange
        {
            get { return amountToExchange; }
            set { amountToExchange = value; }
        }

        public virtual decimal GiftQuantity
        {
            get { return giftQuantity; }
            set { giftQuantity = value; }
        }


        public virtual long Uid
        {
            get { return uid; }
            set { uid = value; }
        }

        /// <summary>
        /// MemberwiseClone copies each field, and every field here is a value type, so the copy
        /// shares no state with the source.
        /// </summary>
        public CustomerPointExchangeRuleItem Clone()
        {
            return (CustomerPointExchangeRuleItem)MemberwiseClone();
        }
    }
}
