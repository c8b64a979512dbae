namespace cn.dalrerio.peltalin.checkout.vo
{
	/// <summary>
	/// 会员权益卡项目类型
	/// </summary>
	public enum CustomerPrivilegeCardItemType
	{
		PROMOTION = 1 // 促销规则
	}
}
