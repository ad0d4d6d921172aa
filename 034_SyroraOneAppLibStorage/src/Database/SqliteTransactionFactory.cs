/*
 * Hands out one shared transaction at a time. The stored transaction is returned while it is
 * unfinished. Only after a commit or rollback has set Finished does the factory wait for a
 * connection and begin a new transaction.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

namespace Syrora.OneApp.Lib.Storage.Database;

/// <summary>
/// SQLite transaction factory.
/// </summary>
public sealed class SqliteTransactionFactory(ISqliteConnectionProvider connectionProvider) : ITransactionFactory
{
    private readonly ISqliteConnectionProvider _connectionProvider = connectionProvider;

    private ITransaction? Transaction { get; set; }

    /// <inheritdoc/>
    public async Task<ITransaction> BeginTransactionAsync()
    {
        if (Transaction is not null && Transaction.Finished is false)
            return Transaction;

        var connection = await _connectionProvider.ConnectAsync();

        Transaction = await SqliteTransaction.BeginAsync(connection);

        return Transaction;
    }
}
