/*
 * Implements the matching memberless interface and declares no members of its own.
 */
namespace PeltaLin.Domain.Services.Implementations
{
    public class OwnerServices : IOwnerServices
    {
    }
}
