using System.Runtime.Serialization;
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade {
    /// <summary>
    /// Completed is the only success value; the others describe why detection did not finish.
    /// </summary>
    [DataContract]
    public enum DetectionStatus {
        [EnumMember]
        UnknownError,
        [EnumMember]
        CommunicationMediumIsNotAvailableError,
        [EnumMember]
        CloudResponseLatency,
        [EnumMember]
        Completed,
        Default = 4,
        Failed = 5,
        FetchingHiInformationFromCloud = 6,
        NotDetected = 7
    }
}
