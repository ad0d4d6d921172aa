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

        /// <summary>
        /// RxNack is distinct from MediumError: the medium answered but refused the request.
        /// </summary>
        [EnumMember] RxNack
    }
}
