// Stand-in for the store server, which can't be had here: every pull of an account's sync data
// answers that there is nothing new. Built into PeltaLin (see PeltaLin.csproj).
namespace PeltaLin.Domain.Services.Implementations
{
    public static class StoreServer
    {
        /// <summary>The number of sync rows the store server has for <paramref name="account"/> that the install lacks: none.</summary>
        public static int PullSyncData(string account)
        {
            return 0;
        }
    }
}
