/*
 * Declares one migration step whose asynchronous Execute yields a bool outcome.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.Migration
{
    public interface IMigrationWorker
    {
        Task<bool> Execute();
    }
}
