/*
 * Declares an interface with no members, so implementers need no methods.
 */
namespace PeltaLin.Domain.Repositories
{
    public interface IAreaDomainRepository
    {
    }
}
