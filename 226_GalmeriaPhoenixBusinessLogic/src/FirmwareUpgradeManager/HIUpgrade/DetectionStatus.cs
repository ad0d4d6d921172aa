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
        NotDetected = 7,
        // The names 174 HiFirmwareUpgradeViewModelBase reads the detection status with (in progress: the cloud fetch 225 raises, shown as
        // "communicating with server"; no device: the medium is not available, shown as "programming device unavailable")
        InProgress = FetchingHiInformationFromCloud,
        Success = Completed,
        Failure = Failed,
        NoDeviceAvailable = CommunicationMediumIsNotAvailableError
    }
}
