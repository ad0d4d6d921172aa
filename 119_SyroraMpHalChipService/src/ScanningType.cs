/*
 * Deterministic 0 and Timed 1 are EnumMember; SingleShot aliases Deterministic, and None is 2.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    [DataContract]
    public enum ScanningType
    {
        [EnumMember]
        Deterministic,
        [EnumMember]
        Timed,
        None = 2,
        SingleShot = Deterministic,
    }
}
