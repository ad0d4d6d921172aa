/*
 * Makes sure the standalone SQLite file exists before a connection is opened.
 * InitializeStandaloneDatabase asks GetActionsToPerform what to do, has IDbCreator write the empty
 * database only when the file is missing, and returns the configured path in every case so the
 * caller can connect to it.
 */
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Initialize the database file object prior to connecting to it
    /// </summary>
    [Export(typeof(IDbInitialization), IsSingleton = true)]
    public class DbInitialization : IDbInitialization
    {
        /// <summary>
        /// Each action is its own bit (CreateSqliteDb = 1 &lt;&lt; 0 = 1), tested with HasFlag, and
        /// None is 0.
        /// </summary>
        [Flags]
        private enum ActionsToPerform
        {
            None = 0,
            CreateSqliteDb = 1 << 0,
        }

        private readonly IDbCreator dbCreator;
        private readonly IFileSystemHelpers fileSystemHelpers;

        [ImportingConstructor]
        public DbInitialization(IDbCreator dbCreator, IFileSystemHelpers fileSystemHelpers)
        {
            this.dbCreator = dbCreator;
            this.fileSystemHelpers = fileSystemHelpers;
        }

        /// <inheritdoc cref="IDbInitialization"/>
        public string InitializeStandaloneDatabase(StandaloneDatabaseConfiguration databaseConfiguration, OfficeConfiguration officeConfiguration)
        {
            ActionsToPerform actionToPerform = this.GetActionsToPerform(databaseConfiguration);
            if (actionToPerform.HasFlag(ActionsToPerform.CreateSqliteDb))
            {
                this.dbCreator.CreateInitialDatabase(databaseConfiguration.SqliteDatabasePath);
            }

            return databaseConfiguration.SqliteDatabasePath;
        }

        /// <summary>
        /// An existing file is left untouched whatever it contains; only a missing file leads to
        /// creation.
        /// </summary>
        private ActionsToPerform GetActionsToPerform(StandaloneDatabaseConfiguration databaseConfiguration)
        {
            if (this.fileSystemHelpers.FileExists(databaseConfiguration.SqliteDatabasePath))
            {
                return ActionsToPerform.None;
            }

            return ActionsToPerform.CreateSqliteDb;
        }
    }
}
