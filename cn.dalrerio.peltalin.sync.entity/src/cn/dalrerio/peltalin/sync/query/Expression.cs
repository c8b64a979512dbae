namespace cn.dalrerio.peltalin.sync.query
{
	/// <summary>
	/// A field or value of a select, insert or update step.
	/// </summary>
	public interface Expression
	{
	}
}
