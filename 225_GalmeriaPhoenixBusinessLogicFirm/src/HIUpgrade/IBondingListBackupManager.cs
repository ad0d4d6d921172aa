using System.Collections.Generic;
using System.Threading.Tasks;

using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Manager for backing up and restoring bonding lists.
    /// </summary>
    internal interface IBondingListBackupManager
    {
        /// <summary>
        /// Backups the bonding lists.
        /// </summary>
        /// <param name="hiUpgradeSessionTransaction">The hi upgrade session transaction.</param>
        /// <param name="sidesToUpdate">The sides to update.</param>
        /// <param name="upgradeFlowDecisionMaker">The upgrade flow decision maker.</param>
        /// <param name="dataProvider">The data provider.</param>
        Task BackupBondingList(IHiUpgradeSessionTransaction hiUpgradeSessionTransaction, IReadOnlyCollection<StrictSide> sidesToUpdate, UpgradeFlowDecisionMaker upgradeFlowDecisionMaker, IUpgradeDataProvider dataProvider);

        /// <summary>
        /// Restores the bonding lists.
        /// </summary>
        /// <param name="hiUpgradeSessionTransaction">The hi upgrade session transaction.</param>
        /// <param name="sidesToRestore">The sides to restore.</param>
        /// <param name="continuation">The continuation.</param>
        Task RestoreBondingList(IHiUpgradeSessionTransaction hiUpgradeSessionTransaction, IReadOnlyCollection<StrictSide> sidesToRestore, System.Action<Sideable<BondingListRestoreStatus?>> continuation);
    }
}
