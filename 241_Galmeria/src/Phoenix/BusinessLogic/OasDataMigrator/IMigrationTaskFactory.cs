using System;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator
{
    /// <summary>
    /// This is used by IOasDataMigrator to create IMigrationTask objects.
    /// </summary>
    public interface IMigrationTaskFactory
    {
        /// <summary>
        /// Create a IMigrationTask object.
        /// </summary>
        /// <param name="action">Action to run</param>
        /// <returns>newly created migration task</returns>
        IMigrationTask Create(Action action);
    }
}
