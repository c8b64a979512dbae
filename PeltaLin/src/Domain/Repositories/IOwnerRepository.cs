using PeltaLin.Domain.Objects;

namespace PeltaLin.Domain.Repositories
{
    public interface IOwnerRepository
    {
        /// <summary>The owner row of the install at <paramref name="appPath"/> (fromAppPath) or of this install; null when there is none.</summary>
        Owner Get(bool fromAppPath, string appPath);

        /// <summary>Stamps <paramref name="version"/> in this install's owner row of <paramref name="account"/>; false when there is no such row.</summary>
        bool ModifyApplicationVersion(string account, string version);
    }
}
