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
        ServerIntegrationGuidelinesError = 15
    }
}
