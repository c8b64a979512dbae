namespace PeltaLin.Persistence.Sync
{
    /// <summary>A cache that drops its data when synced data of an entity changes.</summary>
    public interface ICacheable
    {
        void RefreshCache(string syncEntityName);
    }
}
