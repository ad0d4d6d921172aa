/*
 * Wraps one database transaction on a connection state and tracks the package being added inside
 * it. Commit and Rollback each finish the transaction under the connection lock and then dispose
 * the scope. Disposing an unfinished scope rolls it back first. Disposal then clears the
 * transaction and the active package and raises TransactionScopeOnClose.
 */
using System;
using System.Data;

namespace Syrora.MpConfig.Core
{
    public class TransactionScope : ITransactionScope
    {
        private bool disposedValue;

        private bool transactionComplete;

        private IConnectionState ConnectionState { get; }

        /// <summary>
        /// BeginPackage sets this to the inserted Packages row id, and Commit throws while it is
        /// non-null.
        /// </summary>
        public long? ActivePackageId { get; set; }

        public event Action? TransactionScopeOnClose;

        public IDbTransaction? Transaction { get; private set; }

        internal TransactionScope(IConnectionState connectionState)
        {
            // Reuses a transaction the connection already has; otherwise it begins one and passes
            // this scope to the connection.
            Transaction = connectionState.Transaction ?? connectionState.BeginTransaction(this);
            ConnectionState = connectionState;
            transactionComplete = false;
        }

        /// <inheritdoc />
        public void Commit()
        {
            lock (ConnectionState.ConnectionLock)
            {
                if (ActivePackageId is not null)
                {
                    throw new InvalidOperationException("Cannot commit the transaction, because a package is still in the process of being added");
                }

                Transaction?.Commit();
                // Marked complete before Dispose so that disposal does not roll back the committed
                // transaction.
                transactionComplete = true;
                Dispose();
            }
        }

        /// <inheritdoc />
        public void Rollback()
        {
            lock (ConnectionState.ConnectionLock)
            {
                Transaction?.Rollback();
                // Set before Dispose runs; otherwise Dispose would see an unfinished transaction
                // and call Rollback again.
                transactionComplete = true;
                Dispose();
            }
        }

        /// <inheritdoc />
        public bool IsCompleted()
        {
            return transactionComplete;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue && disposing)
            {
                // Rollback sets transactionComplete and calls Dispose itself before this method
                // continues.
                if (!transactionComplete)
                {
                    Rollback();
                }
                Transaction?.Dispose();
                Transaction = null;
                ActivePackageId = null;

                TransactionScopeOnClose?.Invoke();
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
