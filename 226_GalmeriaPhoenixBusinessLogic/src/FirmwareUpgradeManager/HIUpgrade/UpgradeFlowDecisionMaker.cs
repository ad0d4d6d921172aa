/*
 * Abstract callback that answers asynchronously whether to abort or continue after a bonding-list
 * backup fails.
 */
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade {
    public abstract class UpgradeFlowDecisionMaker {
        public abstract Task<BondingListBackupFailHandling> GetBondingListBackupFailedDecision(string upgradeSessionId, string detectId, bool isAnyRechargeable);
    }
}
