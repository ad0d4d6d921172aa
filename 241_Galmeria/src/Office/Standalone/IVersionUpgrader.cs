using System.Data.Common;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Interface for a Version Upgrader.
    /// </summary>
    public interface IVersionUpgrader
    {
        /// <summary>
        /// Upgrade the given connection to the given database schema version.
        /// </summary>
        /// <param name="connection">Open database connection that should be upgraded.</param>
        /// <param name="log">Logging handler.</param>
        /// <returns>True if successful (or not needed), false otherwise.</returns>
        bool Upgrade(DbConnection connection, ILoggable log);
    }
}
