/*
 * Exposes a store transaction of RemoteAssistanceSession through
 * IRemoteAssitanceSessionTransaction; each property and method calls the same member of the
 * wrapped transaction.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage
{
    public sealed class RemoteAssistanceSessionTransaction: IRemoteAssitanceSessionTransaction
    {
        private readonly IStoreTransaction<RemoteAssistanceSession> storeTransaction;

        public RemoteAssistanceSessionTransaction(IStoreTransaction<RemoteAssistanceSession> storeTransaction)
        {
            this.storeTransaction = storeTransaction;
        }

        /// <summary>
        /// Dispose ends the wrapped transaction too, so the wrapper must not be used afterwards.
        /// </summary>
        public void Dispose()
        {
            this.storeTransaction.Dispose();
        }

        public string RemoteAssistanceSessionId => this.storeTransaction.EntryId;

        /// <summary>
        /// Reading Session gives the working data the transaction will store on Commit.
        /// </summary>
        public RemoteAssistanceSession Session
        {
            get => this.storeTransaction.Data;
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
