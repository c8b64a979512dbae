using System;
using PeltaLin.Domain.Objects;

namespace PeltaLin.Domain.Services
{
    public interface ISystemServices
    {
        /// <summary>Creates the database and its tables in this install when missing.</summary>
        void IfNotExitCreateDB(Databases db);

        /// <summary>Carries the rows of the old install's database into the new install's one; false on error.</summary>
        bool UpdateDB(string oldAppPath, string newAppPath, Databases db);

        /// <summary>Pulls the owner's sync data from the store server, reporting each step.</summary>
        bool UpgradeSyncData(string oldAppPath, Owner owner, Action<ProgressStep> progress);
    }
}
