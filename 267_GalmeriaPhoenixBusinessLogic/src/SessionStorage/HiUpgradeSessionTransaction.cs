/*
 * Adapts an IStoreTransaction of HiUpgradeSession to IHiUpgradeSessionTransaction by passing every
 * call and property access straight through to it.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage
{
    using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

    public sealed class HiUpgradeSessionTransaction: IHiUpgradeSessionTransaction
    {
        private readonly IStoreTransaction<HiUpgradeSession> storeTransaction;

        public HiUpgradeSessionTransaction(IStoreTransaction<HiUpgradeSession> storeTransaction)
        {
            this.storeTransaction = storeTransaction;
        }

        public void Dispose()
        {
            this.storeTransaction.Dispose();
        }

        /// <summary>
        /// The id is the store entry id the transaction was opened for.
        /// </summary>
        public string HiUpgradeSessionId => this.storeTransaction.EntryId;

        public HiUpgradeSession Session
        {
            get => this.storeTransaction.Data;
            // Assignment replaces the working data that Commit will store; the wrapped setter
            // decides whether null is accepted.
            set => this.storeTransaction.Data = value;
        }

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
