/*
 * Device upload outcomes. Only the first four values carry EnumMember. Ok, UploadToDeviceFailed
 * and Failed reuse 0, 2 and 2, so they compare equal to Success and UploadFailed.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade {
    [DataContract]
    public enum DeviceUpgradeStatus {
        [EnumMember]
        Success,
        [EnumMember]
        NoInternetConnection,
        [EnumMember]
        UploadFailed,
        [EnumMember]
        NoDeviceFound,
        Ok = Success,
        UploadToDeviceFailed = UploadFailed,
        DeviceAlreadyRemoved = 4,
        StartServerCommunicationError = 5,
        // 174 DeviceFirmwareInformationData.UpdateFinished: the plain upload failure (225 raises UploadToDeviceFailed)
        Failed = UploadFailed
    }

}
