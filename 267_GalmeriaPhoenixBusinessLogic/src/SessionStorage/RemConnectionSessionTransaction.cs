/*
 * Wraps a store transaction over a RemConnectionSession, renaming the entry id and data for that
 * session type while forwarding commit, rollback and dispose unchanged.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage
{
    public sealed class RemConnectionSessionTransaction: IRemConnectionSessionTransaction
    {
        private readonly IStoreTransaction<RemConnectionSession> storeTransaction;

        public RemConnectionSessionTransaction(IStoreTransaction<RemConnectionSession> storeTransaction)
        {
            this.storeTransaction = storeTransaction;
        }

        public void Dispose()
        {
            this.storeTransaction.Dispose();
        }

        public string RemConnectionSessionId => this.storeTransaction.EntryId;

        public RemConnectionSession Session
        {
            get => this.storeTransaction.Data;
            set => this.storeTransaction.Data = value;
        }

        public void Commit()
        {
            this.storeTransaction.Commit();
        }

        /// <summary>
        /// Rolling back discards changes to Session but does not dispose, so Dispose is still
        /// needed to release the entry.
        /// </summary>
        public void Rollback()
        {
            this.storeTransaction.Rollback();
        }
    }
}
