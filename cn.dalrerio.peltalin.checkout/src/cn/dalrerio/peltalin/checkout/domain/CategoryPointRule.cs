/*
 * Computes reward points for a sale of products in one category. ruleType picks the formula: 1
 * multiplies a fixed point count by the quantity sold, 2 takes a percentage of the sale total, and
 * any other value yields zero.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class CategoryPointRule
    {
        private long categoryUid;

        private int ruleType;

        private decimal? fixedPoint;

        private decimal? sellPricePercent;

        public virtual long CategoryUid { get { return categoryUid; } set { categoryUid = value; } }

        public virtual int RuleType { get { return ruleType; } set { ruleType = value; } }

        public virtual decimal? FixedPoint { get { return fixedPoint; } set { fixedPoint = value; } }

        public virtual decimal? SellPricePercent { get { return sellPricePercent; } set { sellPricePercent = value; } }

        /// <summary>
        /// Example: ruleType 1 with fixedPoint 3 and quantity 4 gives 12; ruleType 2 with
        /// sellPricePercent 5 and total 200 gives 200 * 5 / 100 = 10. A null rule factor returns 0,
        /// but the nullable arithmetic returns null when the matching argument is null.
        /// </summary>
        public virtual decimal? calculatePoint(decimal? sellQuantity, decimal? sellTotalAmount)
        {
            if (calculatePointBySellQuantity())
            {
                return fixedPoint != null ? fixedPoint * sellQuantity : 0;
            }
            else if (calculatePointBySellTotalAmount())
            {
                // Multiplying before dividing by 100 keeps a percent such as 5 meaning 5%, not
                // 500%.
                return sellPricePercent != null ? sellTotalAmount * sellPricePercent / 100 : decimal.Zero;
            }
            else
            {
                return decimal.Zero;
            }
        }

        private bool calculatePointBySellQuantity()
        {
            return ruleType == 1;
        }

        private bool calculatePointBySellTotalAmount()
        {
            return ruleType == 2;
        }
    }
}
