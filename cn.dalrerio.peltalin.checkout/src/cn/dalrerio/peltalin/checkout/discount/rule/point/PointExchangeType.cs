/*
 * Integer codes for point exchange kinds, money or product, and for gift types, product or coupon.
 */
namespace cn.dalrerio.peltalin.checkout.discount.rule.point
{
	public class PointExchangeType
	{
			public const int POINT_EXCHANGE_MONEY = 1;
			public const int POINT_EXCHANGE_PRODUCT = 2;

			public const int POINT_EXCHANGE_GIFT_PRODUCT = 0;
			public const int POINT_EXCHANGE_GIFT_COUPON = 1;
	}

}
