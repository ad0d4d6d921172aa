/*
 * Lists status values for medium message responses, with alias names that share the first four
 * values.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Message response status
    /// </summary>
    [DataContract]
    public enum MediumResponseStatus
    {
        [EnumMember] RxOk,

        [EnumMember] MediumError,

        [EnumMember] InstrumentError,

        [EnumMember] RxNack,

        // Names the medium controllers and protocols use.
        Success = RxOk,

        RESPONSE_OK = RxOk,

        MEDIUM_ERROR = MediumError,

        LinkNack = RxNack,

        /// <summary>
        /// Follows LinkNack, which equals RxNack (3), so Error is 4 and the members below count up
        /// to 10.
        /// </summary>
        [EnumMember] Error,

        [EnumMember] Failure,

        [EnumMember] MessagingFailure,

        [EnumMember] MediumNotAvailable,

        [EnumMember] UsbEndpointStalled,

        [EnumMember] CLNK_RESPONSE_LINK_TIMEOUT,

        [EnumMember] CLNK_RESPONSE_EXCESSIVE_NACKS
    }
}
