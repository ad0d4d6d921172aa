/*
 * Declares a single asynchronous entry point that performs legacy storage migration.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.Migration
{
    public interface ILegacyStorageMigrationService
    {
        Task MigrateAsync();
    }
}
