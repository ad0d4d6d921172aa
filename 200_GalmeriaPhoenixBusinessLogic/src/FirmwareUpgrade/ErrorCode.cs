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
        Failed = 9,
        ClientIntegrationGuidelinesError = 10,
        CloudInternalServerError = 11,
        CloudRequestError = 12,
        CloudServerNotAvailable = 13,
        FirmwareNotAvailable = 14,
        ServerIntegrationGuidelinesError = 15,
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
