namespace cn.dalrerio.peltalin.checkout.vo
{
	/// <summary>
	/// 优惠券是否可打印
	/// </summary>
	public enum PrintableEnum
	{
		NO = 0, // 不可打印
		YES = 1 // 可打印
	}
}
