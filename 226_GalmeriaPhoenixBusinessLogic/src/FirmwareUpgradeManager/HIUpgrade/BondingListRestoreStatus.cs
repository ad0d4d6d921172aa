/*
 * Bonding list restore outcomes; Success and NothingToRestore reuse 0 and 2, while NotReconnected
 * (4) and NotStarted (5) are separate values without EnumMember.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade {
    [DataContract]
    public enum BondingListRestoreStatus
    {
        [EnumMember]
        Succeeded,
        [EnumMember]
        Failed,
        [EnumMember]
        NoBondingList,
        [EnumMember]
        InstrumentNotDetected,
        Success = Succeeded,
        NothingToRestore = NoBondingList,
        NotReconnected = 4,
        NotStarted = 5
    }
}
