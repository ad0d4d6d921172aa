/*
 * Presents a store transaction over a DeviceUpgradeSession under session-specific names. Each
 * member forwards to the wrapped transaction with no logic of its own, so commit, rollback,
 * dispose and null handling follow that transaction.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage
{
    using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

    public sealed class DeviceUpgradeSessionTransaction: IDeviceUpgradeSessionTransaction
    {
        private readonly IStoreTransaction<DeviceUpgradeSession> storeTransaction;

        public DeviceUpgradeSessionTransaction(IStoreTransaction<DeviceUpgradeSession> storeTransaction)
        {
            this.storeTransaction = storeTransaction;
        }

        /// <summary>
        /// Disposing is what releases the entry; with TransactionalStore it also rolls back an
        /// uncommitted change.
        /// </summary>
        public void Dispose()
        {
            this.storeTransaction.Dispose();
        }

        public string DeviceUpgradeSessionId => this.storeTransaction.EntryId;

        public DeviceUpgradeSession Session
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
