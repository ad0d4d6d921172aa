/*
 * Wraps an asynchronous store transaction over SessionData, exposing the entry id as
 * FittingSessionId and adding CommitAsync next to the synchronous Commit; every member forwards to
 * the wrapped transaction.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage
{
    using System.Threading.Tasks;

    public sealed class SessionDataTransaction: IConnectivitySessionDataTransaction
    {
        private readonly IAsyncStoreTransaction<SessionData, CommitSessionDataTransactionSettings> storeTransaction;

        public SessionDataTransaction(
            IAsyncStoreTransaction<SessionData, CommitSessionDataTransactionSettings> storeTransaction)
        {
            this.storeTransaction = storeTransaction;
        }

        public void Dispose()
        {
            this.storeTransaction.Dispose();
        }

        public string FittingSessionId => this.storeTransaction.EntryId;

        public SessionData Session
        {
            get => this.storeTransaction.Data;
            set => this.storeTransaction.Data = value;
        }

        public void Commit()
        {
            this.storeTransaction.Commit();
        }

        /// <summary>
        /// Passes the settings to the wrapped CommitAsync; with TransactionalStore they reach the
        /// observer's committing hook, which is awaited before the data is stored.
        /// </summary>
        public Task CommitAsync(CommitSessionDataTransactionSettings settings)
        {
            return this.storeTransaction.CommitAsync(settings);
        }

        public void Rollback()
        {
            this.storeTransaction.Rollback();
        }
    }
}
