/*
 * Implements the matching memberless interface and declares no members of its own.
 */
namespace PeltaLin.Domain.Repositories.Implementations
{
    public class UserConfigRepository : IUserConfigRepository
    {
    }
}
