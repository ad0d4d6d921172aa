/*
 * Abort causes: DecisionMaker (0, contract member) or Manual (1, no EnumMember).
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade {
    [DataContract]
    public enum UpgradeAbortionReason {
        [EnumMember]
        DecisionMaker,
        Manual = 1

    }

}
