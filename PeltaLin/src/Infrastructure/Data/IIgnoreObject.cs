namespace PeltaLin.Infrastructure.Data
{
    /// <summary>Marks an object that is not written to the log.</summary>
    public interface IIgnoreObject
    {
    }
}
