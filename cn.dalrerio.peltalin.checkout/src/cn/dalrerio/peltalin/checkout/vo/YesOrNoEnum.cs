namespace cn.dalrerio.peltalin.checkout.vo
{
	/// <summary>
	/// 是否标志
	/// </summary>
	public enum YesOrNoEnum
	{
		NO = 0, // 否
		YES = 1 // 是
	}
}
