/*
 * Declares a transaction contract exposing a Finished flag plus async rollback and commit.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.Database;

public interface ITransaction
{
    bool Finished { get; }

    Task RollbackAsync();

    Task CommitAsync();
}
