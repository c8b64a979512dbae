namespace PeltaLin.Domain.Objects
{
    /// <summary>The application's SQLite databases.</summary>
    public enum Databases
    {
        Pos,
        Setup,
        Sync,
        AllData
    }
}
