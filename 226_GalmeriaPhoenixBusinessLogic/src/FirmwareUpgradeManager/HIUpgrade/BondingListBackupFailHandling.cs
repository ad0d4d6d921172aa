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
        ContinueWithoutRestore = 2
    }
}
