namespace cn.dalrerio.peltalin.sync.subscription
{
	/// <summary>
	/// Outcome of handling one sync definition, given to each consumer.
	/// </summary>
	public class ConsumptionResult
	{
	}
}
