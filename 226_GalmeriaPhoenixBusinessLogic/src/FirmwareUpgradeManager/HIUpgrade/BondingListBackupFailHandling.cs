using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade {
    /// <summary>
    /// Answer from UpgradeFlowDecisionMaker when the bonding list backup fails.
    /// </summary>
    [DataContract]
    public enum BondingListBackupFailHandling {
        [EnumMember]
        Abort,
        [EnumMember]
        ContinueToUpgrade,
        // The business logic's name for ContinueToUpgrade (the upgrade goes on without the backup, so nothing is restored)
        ContinueWithoutRestore = ContinueToUpgrade,
        // The user's answers as 174's BondingListBackupHelper names them (Yes: go on with the upgrade, No: stop it)
        ContinueUpgrade = ContinueToUpgrade,
        StopUpgrade = Abort
    }
}
