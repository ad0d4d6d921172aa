using System;
using Galmeria.Office.DataProvider;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator
{
    /// <summary>
    /// Interface for the Oas data migrator
    /// </summary>
    public interface IOasDataMigrator : IDisposable
    {
        /// <summary>
        /// Gets the id for this migrator (Source name + "_" + Destination name)
        /// </summary>
        string MigratorId { get; }

        /// <summary>
        /// Starts the data migration.
        /// </summary>
        void StartMigration();

        /// <summary>
        /// Starts the data migration for the given array of clients
        /// </summary>
        /// <param name="clientsToMigrate">Array of clients to migrate</param>
        void StartMigration(IClientId[] clientsToMigrate);

        /// <summary>
        /// Aborts the data migration.
        /// </summary>
        void AbortMigration();

        /// <summary>
        /// Gets the migration source.
        /// </summary>
        ConnectionKey Source { get; }

        /// <summary>
        /// Gets the migration destination.
        /// </summary>
        ConnectionKey Destination { get; }

        /// <summary>
        /// Returns the last migration errors that occurred.
        /// </summary>
        /// <returns>The migration error reports.</returns>
        OasMigratorReport[] GetMigrationErrors();
    }
}
