using System;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator
{
    /// <summary>
    /// This is used by IMigrationTaskFactory to create a MigrationTask object.
    /// Implementations of this interface can be used with IMigrationTask parameters to
    /// let the Common.OasDataMigrator module start and sttop migrations.
    /// </summary>
    public interface IMigrationTask : IDisposable
    {
        /// <summary>
        /// Run the MigrationTask
        /// This method returns after the MigrationTask finished execution.
        /// </summary>
        void Run();

        /// <summary>
        /// Abort the MigrationTask.
        /// Abort is different from Dispose in that Abort can stop action in progress.
        /// </summary>
        void Abort();

        /// <summary>
        /// Gets a value indicating whether Abort was called or not.
        /// </summary>
        bool IsCancellationRequested { get; }

        /// <summary>
        /// Throw a OperationCanceledException if the migration task is aborted.
        /// Note that you have to handle that exception in your task code.
        /// </summary>
        void ThrowIfCancellationRequested();
    }
}
