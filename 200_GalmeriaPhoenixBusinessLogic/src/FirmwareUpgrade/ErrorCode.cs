using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade
{
    /// <summary>
    /// Error code
    /// </summary>
    [DataContract]
    public enum ErrorCode
    {
        /// <summary>
        /// Successful
        /// </summary>
        [EnumMember]
        Successful,

        /// <summary>
        /// Cloud Response Latency
        /// </summary>
        [EnumMember]
        CloudResponseLatency,

        /// <summary>
        /// Cloud Bad Request
        /// </summary>
        [EnumMember]
        CloudBadRequest,

        /// <summary>
        /// Cloud Response Failure
        /// </summary>
        [EnumMember]
        CloudResponseFailure,

        /// <summary>
        /// Cloud Response Timeout
        /// </summary>
        [EnumMember]
        CloudResponseTimeout,

        /// <summary>
        /// Cloud Response NotFound
        /// </summary>
        [EnumMember]
        CloudResponseNotFound,

        /// <summary>
        /// Cloud Response Under Maintenance
        /// </summary>
        [EnumMember]
        CloudResponseUnderMaintenance,

        /// <summary>
        /// Cloud Bad Response
        /// </summary>
        [EnumMember]
        CloudBadResponse,

        /// <summary>
        /// Cloud Error
        /// </summary>
        [EnumMember]
        CloudError,
        Success = Successful,
        Ok = Successful,
        CloudLatency = CloudResponseLatency,
        // The results the cloud requests give (225's ConvertErrorCode) go to the UI serialized with the detected device: each
        // carries [EnumMember].
        [EnumMember] Failed = 9,
        [EnumMember] ClientIntegrationGuidelinesError = 10,
        [EnumMember] CloudInternalServerError = 11,
        [EnumMember] CloudRequestError = 12,
        [EnumMember] CloudServerNotAvailable = 13,
        [EnumMember] FirmwareNotAvailable = 14,
        [EnumMember] ServerIntegrationGuidelinesError = 15,
        // The names 174 DeviceFirmwareInformationData reads a detected device's result with: no error; the product has no upgrade
        // (shown as "no update available": the cloud's firmware-not-available); the device-side lookup failures (own values, shown as a
        // connectivity problem like any other code; not iterated)
        NoError = Successful,
        ProductNotSupportingUpgrade = FirmwareNotAvailable,
        DeviceConfigurationFetchFailed = 16,
        DeviceFirmwareLocalMetadataNotFound = 17,
        DeviceFirmwareFileReferenceInMetadataMissing = 18,
        DeviceFirmwareFileInMetadataNotFound = 19,
        DeviceFirmwareFileInvalid = 20,
        DeviceFirmwareInvalidVersion = 21,
        TaskTimeout = 22
    }
}
