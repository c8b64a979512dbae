namespace cn.dalrerio.peltalin.sync.subscription
{
	/// <summary>
	/// One unit of sync work handed to the consumers.
	/// </summary>
	public class SyncDefinition
	{
	}
}
