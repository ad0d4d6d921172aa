using System;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Models
{
    /// <summary>
    /// Enum of data migration results.
    /// </summary>
    public enum DataMigrationResult
    {
        /// <summary>
        /// Result of succeed data migration process.
        /// </summary>
        Succeed = 0,

        /// <summary>
        /// Result of failed data migration process.
        /// </summary>
        Failed = 1,

        /// <summary>
        /// Result of pending data migration process.
        /// </summary>
        Pending = 2
    }
}
