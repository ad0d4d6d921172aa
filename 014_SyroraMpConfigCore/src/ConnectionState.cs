/*
 * Wraps one database connection together with the transaction scope it currently takes part in,
 * and a lock object that callers hold while they use the connection. A disposal requested during a
 * transaction is deferred. The flag set at that point is acted on when the scope's close event
 * clears the scope.
 */
using System.Data;
using Microsoft.Data.Sqlite;

namespace Syrora.MpConfig.Core;

public sealed class ConnectionState : IConnectionState
{
    public IDbConnection? Connection { get; private set; }
    public long? TransactionPkgId => TransactionScope?.ActivePackageId;
    public IDbTransaction? Transaction => TransactionScope?.Transaction;

    public ITransactionScope? TransactionScope { get; set; }

    public object ConnectionLock { get; } = new object();

    private bool disposeAfterTransaction;
    private bool disposedValue;

    public ConnectionState(IDbConnection connection)
    {
        Connection = connection;
    }

    public IDbTransaction? BeginTransaction(ITransactionScope transactionScope)
    {
        TransactionScope = transactionScope;
        // This subscription is what clears the scope and runs any deferred disposal once the scope
        // closes.
        TransactionScope.TransactionScopeOnClose += TransactionScopeOnClose;
        return Connection!.BeginTransaction();
    }

    private void TransactionScopeOnClose()
    {
        TransactionScope = null;
        // TransactionScope is cleared first, so Transaction is null and the repeated Dispose
        // really closes the connection.
        if (disposeAfterTransaction)
        {
            Dispose();
        }
    }

    public bool InTransition()
    {
        // True only while a scope is set and not completed; with no scope the result is false.
        return TransactionScope?.IsCompleted() == false;
    }

    private void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                if (Transaction == null)
                {
                    lock (ConnectionLock)
                    {
                        Connection?.Close();
                        Connection?.Dispose();
                        Connection = null;
                    }
                    disposedValue = true;
                }
                else
                {
                    disposeAfterTransaction = true;
                }
            }
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
