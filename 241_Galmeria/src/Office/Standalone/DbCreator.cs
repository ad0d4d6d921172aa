/*
 * Writes an empty SQLite database to disk by copying a database file embedded in this assembly.
 * CreateInitialDatabase fixes the resource name, and CreateDb creates the target folder, writes
 * the file at the path and logs then rethrows any failure.
 */
using System;
using System.IO;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Creates an empty database from embedded resource.
    /// </summary>
    [Export(typeof(IDbCreator), IsSingleton = true)]
    public class DbCreator : IDbCreator
    {
        /// <summary>
        /// Optional; when no logger was supplied, the null-conditional call skips logging but the
        /// exception is still rethrown.
        /// </summary>
        private readonly Lazy<ILogging<DbCreator>> logging;

        /// <param name="logging">To be used for errors and traces</param>
        [ImportingConstructor]
        public DbCreator([Instance(IsOptional = true)] Lazy<ILogging<DbCreator>> logging = null)
        {
            this.logging = logging;
        }

        /// <inheritdoc cref="IDbCreator"/>
        public void CreateInitialDatabase(string dbPath)
        {
            CreateDb(dbPath, "Galmeria.Phoenix.BusinessLogic.Office.DataAccessor.StandaloneDataAccessor.StandaloneDAO.Initialization.StandAloneDB.sqlite");
        }

        private void CreateDb(string dbPath, string resourceName)
        {
            try
            {
                // CreateDirectory also succeeds when the folder already exists, so repeat runs do
                // not fail here.
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(dbPath));

                // FileMode.Create truncates an existing file, so any database already at dbPath
                // would be replaced by the empty one.
                using (var stream = typeof(DbCreator).Assembly.GetManifestResourceStream(resourceName))
                using (var file = new FileStream(dbPath, FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(file);
                }
            }
            catch (Exception exception)
            {
                this.logging?.Value.Fatal($"Failed to create empty standalone database", exception);
                // A bare throw keeps the original exception and stack trace for the caller.
                throw;
            }
        }
    }
}
