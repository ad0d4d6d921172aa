/*
 * Wraps a Microsoft.Data.Sqlite transaction so that it can be begun, committed and rolled back
 * through Tasks. The Finished flag makes commit and rollback one-shot: once either has run, later
 * calls return a completed task and do not touch the inner transaction. SqliteTransactionFactory
 * reads the same flag to decide whether to reuse a transaction.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Microsoft.Data.Sqlite;
using SqliteTransactionBase = Microsoft.Data.Sqlite.SqliteTransaction;

namespace Syrora.OneApp.Lib.Storage.Database;

/// <summary>
/// Implementation of an SQLite transaction.
/// </summary>
public sealed class SqliteTransaction : ITransaction
{
    /// <inheritdoc/>
    public bool Finished { get; set; }

    /// <summary>
    /// Begins a new SQLite transaction.
    /// </summary>
    /// <returns>A task containing the transaction situation.</returns>
    public static Task<SqliteTransaction> BeginAsync(SqliteConnection connection)
    {
        // The blocking BeginTransaction runs on a task started by Task.Factory.StartNew. The
        // connection passed in must already be open.
        return Task.Factory.StartNew(() =>
        {
            var transaction = connection.BeginTransaction();

            return new SqliteTransaction(transaction);
        });
    }

    /// <inheritdoc/>
    public Task RollbackAsync()
    {
        if (Finished)
            return Task.CompletedTask;

        return Task.Factory.StartNew(() =>
        {
            _innerTransaction.Rollback();
            Finished = true;
        });
    }

    /// <inheritdoc/>
    public Task CommitAsync()
    {
        if (Finished)
            return Task.CompletedTask;

        return Task.Factory.StartNew(() =>
        {
            _innerTransaction.Commit();
            Finished = true;
        });
    }

    private SqliteTransaction(SqliteTransactionBase innerTransaction)
    {
        _innerTransaction = innerTransaction;
        Finished = false;
    }

    #region Fields

    private readonly SqliteTransactionBase _innerTransaction;

    #endregion
}
