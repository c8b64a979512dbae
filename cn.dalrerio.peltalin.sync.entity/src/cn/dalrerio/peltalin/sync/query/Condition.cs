namespace cn.dalrerio.peltalin.sync.query
{
	/// <summary>
	/// The where condition of a ConditionStep.
	/// </summary>
	public interface Condition
	{
	}
}
