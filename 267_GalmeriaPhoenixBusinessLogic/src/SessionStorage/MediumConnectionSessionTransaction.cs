/*
 * Gives callers a MediumConnectionSession view of a store transaction; the class holds no state
 * beyond the wrapped transaction and delegates every member to it.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage
{
    public sealed class MediumConnectionSessionTransaction: IMediumConnectionSessionTransaction
    {
        private readonly IStoreTransaction<MediumConnectionSession> storeTransaction;

        public MediumConnectionSessionTransaction(IStoreTransaction<MediumConnectionSession> storeTransaction)
        {
            this.storeTransaction = storeTransaction;
        }

        public void Dispose()
        {
            this.storeTransaction.Dispose();
        }

        public string MediumConnectionSessionId => this.storeTransaction.EntryId;

        public MediumConnectionSession Session
        {
            get => this.storeTransaction.Data;
            set => this.storeTransaction.Data = value;
        }

        /// <summary>
        /// Commit writes Session back to the store; for a transaction from TransactionalStore the
        /// wrapper still has to be disposed afterwards to release the entry.
        /// </summary>
        public void Commit()
        {
            this.storeTransaction.Commit();
        }

        public void Rollback()
        {
            this.storeTransaction.Rollback();
        }
    }
}
