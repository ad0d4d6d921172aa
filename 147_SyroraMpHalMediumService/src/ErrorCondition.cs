/*
 * Lists the error conditions that a medium connection can report, as a data-contract enum whose
 * later members are alias names for existing values.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Error conditions.
    /// </summary>
    [DataContract]
    public enum ErrorCondition
    {
        [EnumMember] Undefined,

        [EnumMember] ConnectionLinkNack,

        [EnumMember] MediumNotAccessible,

        [EnumMember] MediumConnectionKeyError,

        [EnumMember] MediumConnectionTimeout,

        [EnumMember] MediumConnectionCancelled,
        /// <summary>
        /// Explicit values 6 to 9 continue straight after MediumConnectionCancelled, which is
        /// implicitly 5 because Undefined starts at 0.
        /// </summary>
        BluetoothNotEnabled = 6,
        BluetoothNoPermission = 7,
        BluetoothMediumDisabled = 8,
        BluetoothMediumLocationNoPermission = 9,

        // Names the medium service uses for the conditions above.
        AdapterNotPresent = 200,
        /// <summary>
        /// Each alias equals an earlier member, so OpenTimeout and MediumConnectionTimeout are both
        /// 4 and compare equal.
        /// </summary>
        AdapterMissingPresentOrComPortLocked = MediumNotAccessible,
        ConnectionKeyMissingOrHasInvalidValues = MediumConnectionKeyError,
        OpenTimeout = MediumConnectionTimeout,
        Cancelled = MediumConnectionCancelled,
    }
}
