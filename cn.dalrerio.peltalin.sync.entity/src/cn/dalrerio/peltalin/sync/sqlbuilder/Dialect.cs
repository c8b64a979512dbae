namespace cn.dalrerio.peltalin.sync.sqlbuilder
{
	/// <summary>
	/// SQL flavour used to build statements.
	/// </summary>
	public interface Dialect
	{
	}
}
