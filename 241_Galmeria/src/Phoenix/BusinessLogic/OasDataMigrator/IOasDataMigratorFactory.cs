using Galmeria.Office.DataProvider;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator
{
    /// <summary>
    /// Interface of a Oas Data Migrator Factory.
    /// </summary>
    public interface IOasDataMigratorFactory
    {
        /// <summary>
        /// Creates an object for migrating data from Noah3/4 to Standalone or Standalone to Noah3/4.
        /// This version does not support notifying about progress etc.
        /// </summary>
        /// <param name="source">where data is become from.</param>
        /// <param name="destination">by default IOasDataMigrator should be the IOasDataProvider.</param>
        /// <returns>newly created data moment.</returns>
        IOasDataMigrator CreateOasDataMigrator(IOasDataProvider source, IOasDataProvider destination);

        /// <summary>
        /// Creates an object for migrating data from Noah3/4 to Standalone or Standalone to Noah3/4.
        /// </summary>
        /// <param name="source">where data is become from.</param>
        /// <param name="destination">by default IOasDataMigrator should be the IOasDataProvider.</param>
        /// <param name="progressCallback">Callback where progress results will be sent.</param>
        IOasDataMigrator CreateOasDataMigrator(IOasDataProvider source, IOasDataProvider destination,
                                               IOasMigratorProgressCallback progressCallback);
    }
}
