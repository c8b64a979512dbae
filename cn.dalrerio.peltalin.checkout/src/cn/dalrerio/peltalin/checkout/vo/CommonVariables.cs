/*
 * Shared read-only decimal values for zero and one.
 */
namespace cn.dalrerio.peltalin.checkout.vo
{
	/// <summary>
	/// 常用数值
	/// </summary>
	public static class CommonVariables
	{
		public static readonly decimal Zero = 0m;

		public static readonly decimal One = 1m;
	}
}
