/*
 * Chooses the hearing environment update mode; only Low and High carry EnumMember for data
 * contract serialization.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.LegacyRemoteControlManager;

[DataContract]
public enum FrequencyUpdateMode
{
    [EnumMember]
    Low = 0,

    [EnumMember]
    High = 1,
    PerSecond = 2,
    PerEvent = 3,
}
