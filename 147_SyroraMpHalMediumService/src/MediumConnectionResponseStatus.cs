using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     OpenMedium message response status
    /// </summary>
    [DataContract]
    public enum MediumConnectionResponseStatus
    {
        /// <summary>
        /// Member order defines the numeric values, so keep it unchanged.
        /// </summary>
        [EnumMember] ConnectionOk,

        [EnumMember] ConnectionError
    }
}
