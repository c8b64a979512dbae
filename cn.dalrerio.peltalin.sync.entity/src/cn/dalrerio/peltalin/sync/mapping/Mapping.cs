namespace cn.dalrerio.peltalin.sync.mapping
{
	/// <summary>
	/// How one synced entity is stored locally; MappingCollection groups mappings by entityName.
	/// </summary>
	public class Mapping
	{
		private string _entityName;

		public Mapping(string entityName)
		{
			_entityName = entityName;
		}

		public virtual string entityName
		{
			get
			{
				return _entityName;
			}
		}
	}
}
